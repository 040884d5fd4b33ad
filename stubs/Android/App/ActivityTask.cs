// Stand-in for Android.App.Activity.MoveTaskToBack: the device notes that the app went to the back.
namespace Android.App
{
    public partial class Activity
    {
        public bool MoveTaskToBack(bool nonRoot)
        {
            Android.Device.Current?.Print("app moved to the back");
            return true;
        }
    }
}
