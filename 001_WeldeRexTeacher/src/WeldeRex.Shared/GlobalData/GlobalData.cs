/*
 * The single instance lives in the static Current. The Teacher subclass's Init creates it once,
 * and its Current casts it back to the Teacher type, returning null until Init has run.
 */
namespace WeldeRex.Shared.GlobalData
{
    public partial class GlobalData
    {
        public static GlobalData Current { get; protected set; }
    }
}

namespace WeldeRex.Teacher
{
    public partial class GlobalData : Shared.GlobalData.GlobalData
    {
        public static new GlobalData Current => (GlobalData)Shared.GlobalData.GlobalData.Current;

        public static void Init()
        {
            if (Current == null)
                Shared.GlobalData.GlobalData.Current = new GlobalData();
        }
    }
}
