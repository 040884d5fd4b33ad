/*
 * Shows a popup barcode scanner built on a ZXing view, with an animated scan line and a marker
 * drawn where a code is found. Scanning runs from OnAppearing until OnDisappearing. When a result
 * arrives, the handler moves to the main thread, vibrates, maps the code's points to layout units,
 * hides the scan line and passes the decoded text to the bound CodeScanPageViewModel. Both the
 * back button and the close button route through that view model's BackCommand.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using Xamarin.Essentials;

namespace WeldeRex.Teacher
{
    public partial class CodeScanPage : PopupPage
    {
        private CameraResolution _selectedResolution;
        public CodeScanPage()
        {
            InitializeComponent();

            // Frame analysis starts 200 ms after the camera opens, and continuous scans are spaced
            // 500 ms apart.
            zxing.Options = new MobileBarcodeScanningOptions
            {
                InitialDelayBeforeAnalyzingFrames = 200,
                DelayBetweenContinuousScans = 500,
                CameraResolutionSelector = GetCameraResolution
            };

            _hitPoint.Fill = new SolidColorBrush(Color.FromRgb(27, 116, 206));

            AbsoluteLayout.SetLayoutBounds(_closeBtn, new Rectangle(10, WeldeRex.Shared.Service.WeldeRexApp.SafeTopMargin + 10, -1, -1));

            // The finish predicate returns true, so the 2000 ms sweep repeats. It moves the line's
            // proportional Y from 0.2 to 0.8; for example, x = 0.5 gives 0.5.
            _scanLine.Animate("scanLineMoving", x =>
            {
                var bounds = new Rectangle(0.5, 0.2 + 0.6 * x, 0.9, 0.08);
                AbsoluteLayout.SetLayoutBounds(_scanLine, bounds);
            }, 16, 2000, Easing.Linear, null, () => true);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so the view model decides how to
            // close.
            if (this.BindingContext is CodeScanPageViewModel cspvm)
            {
                cspvm.BackCommand.Execute(null);
                return true;
            }

            return base.OnBackButtonPressed();
        }

        private void zxing_OnScanResult(Result result)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Vibration.Vibrate(TimeSpan.FromMilliseconds(50));
                    if (result.ResultPoints != null && result.ResultPoints.Length > 0)
                    {
                        // The centre is the midpoint of point 0 and point 2, or the last point
                        // when there are fewer than three. For example, X values of 100 and 300
                        // give 200.
                        var center_x = (result.ResultPoints[0].X + result.ResultPoints[Math.Min(2, result.ResultPoints.Length - 1)].X) / 2;
                        var center_y = (result.ResultPoints[0].Y + result.ResultPoints[Math.Min(2, result.ResultPoints.Length - 1)].Y) / 2;

                        double width, height;

                        if (_selectedResolution != null)
                        {
                            // Width takes the shorter side and height the longer, treating the
                            // frame as portrait.
                            width = Math.Min(_selectedResolution.Width, _selectedResolution.Height);
                            height = Math.Max(_selectedResolution.Width, _selectedResolution.Height);
                        }
                        else
                        {
                            width = DeviceDisplay.MainDisplayInfo.Width;
                            height = DeviceDisplay.MainDisplayInfo.Height;
                        }

                        // Subtracting from width or height mirrors the coordinate. Dividing by
                        // density turns pixels into layout units, and the ratio rescales from
                        // frame size to display size.
                        var scaled_x = (width - center_x) / DeviceDisplay.MainDisplayInfo.Density * (DeviceDisplay.MainDisplayInfo.Width / width);
                        var scaled_y = (height - center_y) / DeviceDisplay.MainDisplayInfo.Density * (DeviceDisplay.MainDisplayInfo.Height / height);

                        AbsoluteLayout.SetLayoutBounds(_hitPoint, new Rectangle(scaled_x, scaled_y, 22, 22));
                        _hitPoint.IsVisible = true;
                    }
                }
                catch (FeatureNotSupportedException)
                {
                }
                catch (Exception)
                {
                }

                // This runs even if marker placement threw, so the result is always handed on.
                _scanLine.IsVisible = false;

                if (this.BindingContext is CodeScanPageViewModel cspvm)
                {
                    cspvm.ScanResultCommand.Execute(result.Text);
                }
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            zxing.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            zxing.IsScanning = false;
            _scanLine.AbortAnimation("scanLineMoving");
        }

        private void Container_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the overlay sized to match the container.
            overlay.WidthRequest = _container.Width;
            overlay.HeightRequest = _container.Height;
        }

        private void Close_Tapped(object sender, EventArgs e)
        {
            // Scanning stops before closing so no further results arrive.
            zxing.IsScanning = false;

            if (this.BindingContext is CodeScanPageViewModel cspvm)
            {
                cspvm.BackCommand.Execute(null);
            }
        }
    }
}
