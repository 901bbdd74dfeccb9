/*
 * Frame-rate, resolution, thumbnail, layout, encoder-group and bandwidth limits; Provision has
 * matching fields such as maxFrameRateRx and encoderGroups.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Video parameters the program sets.
    /// </summary>
    public class AppVideoParam
    {
        public int MaxRxFrameRate;
        public int MaxTxFrameRate;
        public int MaxRxResolution;
        public int MaxTxResolution;
        public bool EnableThumb360p;
        public int layoutMode;
        public string EncoderGroupsPVTX;
        public int MaxBandwidth;
    }
}
