namespace WeldeRex.Teacher
{
    // A cell of ConnectionGridLayout: the same item, selection and links as ConnectionLayout's.
    public class ConnectionGridItem : ConnectionItem
    {
    }
}
