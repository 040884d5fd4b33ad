using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using ZXing.Mobile;

namespace WeldeRex.Teacher
{
    public partial class CodeScanPage
    {
        // The camera resolution whose aspect is nearest the screen's (the largest of those); kept for placing the hit point.
        private CameraResolution GetCameraResolution(List<CameraResolution> availableResolutions)
        {
            // The aspect is the long side over the short side, so the width/height order of a
            // resolution doesn't matter; 1920x1080 gives 1.78. An empty list yields null, and the
            // hit point then falls back to the display size.
            var screenAspect = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Width;
            return _selectedResolution = availableResolutions
                .OrderBy(r => Math.Abs((double)Math.Max(r.Width, r.Height) / Math.Min(r.Width, r.Height) - screenAspect))
                .ThenByDescending(r => r.Width * r.Height).FirstOrDefault();
        }
    }
}
