using System.Windows.Media;

namespace TleTools
{
    /// <summary>
    /// Global:  values shared by the windows, Web.cs and TaskSchedule
    /// </summary>
    public static class Global
    {
        public static Brush backgroundBrush = Brushes.AliceBlue;

        public static string titleStringBasic = "TLE Tools v0.9";
        public static string titleStringAdvanced = "TLE Tools v0.9 Advanced";

        // Makes the data folder C:\ProgramData\TleTools, the same folder the other windows use.
        public static string programNameStr = "TleTools";

        public static string userCallSign = "LORSAREL";
    }
}
