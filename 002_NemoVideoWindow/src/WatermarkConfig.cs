namespace NemoVideoWindow
{
    /// <summary>
    /// How a WatermarkItem draws its text; every value defaults to NORMAL.
    /// </summary>
    public class WatermarkConfig
    {
        public WaterMarkFontSize fontsize;
        public WaterMarkDensity density;
        public WaterMarkColor color;
    }
}
