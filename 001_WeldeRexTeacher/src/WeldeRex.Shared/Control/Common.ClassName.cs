namespace WeldeRex.Shared.Control
{
    public static partial class Common
    {
        // A class, team or nick name: null when valid, else the message to show.
        public static string CheckClassName(string name, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(name))
                return "名称不能为空";
            // Length is counted after trimming, so "  ab  " passes with maxLength 2.
            return name.Trim().Length > maxLength ? $"名称不能超过{maxLength}个字" : null;
        }
    }
}
