// Stands in for ZXing.Net.Mobile's ZXing.Mobile scanning options (MobileBarcodeScanningOptions, CameraResolution and its selector).
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public partial class CameraResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public partial class MobileBarcodeScanningOptions
    {
        /// <summary>
        /// Both delays start at 0 here, while ZXing.Net.Mobile sets them to 300 and 1000
        /// milliseconds.
        /// </summary>
        public int InitialDelayBeforeAnalyzingFrames { get; set; }
        public int DelayBetweenContinuousScans { get; set; }
        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
    }
}
