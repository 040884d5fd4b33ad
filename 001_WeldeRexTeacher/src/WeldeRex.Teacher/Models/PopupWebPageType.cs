/*
 * An enum with one member, Agreement, which has the value 0.
 */
namespace WeldeRex.Teacher
{
    public enum PopupWebPageType
    {
        Agreement
    }
}
