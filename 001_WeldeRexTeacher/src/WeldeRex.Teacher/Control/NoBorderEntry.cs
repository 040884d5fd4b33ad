/*
 * An Entry subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class NoBorderEntry : Xamarin.Forms.Entry
    {
        public NoBorderEntry()
        {
        }
    }
}
