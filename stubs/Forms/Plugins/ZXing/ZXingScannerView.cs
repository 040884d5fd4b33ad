// Stands in for ZXing.Net.Mobile.Forms' ZXingScannerView: a camera view that decodes frames with ZXing.Net and raises OnScanResult.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;
using ZXing.QrCode;

namespace ZXing.Net.Mobile.Forms
{
    // Device: SendScan(text) is the camera seeing a QR code holding text (only while IsScanning and IsAnalyzing).
    // The frame has the size of the camera resolution that Options.CameraResolutionSelector picked when scanning started.
    public partial class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        static readonly List<CameraResolution> CameraResolutions = new List<CameraResolution>
        {
            new CameraResolution { Width = 640, Height = 480 }, new CameraResolution { Width = 1280, Height = 720 }, new CameraResolution { Width = 1920, Height = 1080 }
        };

        public static readonly BindableProperty OptionsProperty = BindableProperty.Create(nameof(Options), typeof(MobileBarcodeScanningOptions), typeof(ZXingScannerView),
            null, defaultValueCreator: b => new MobileBarcodeScanningOptions());
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false,
            propertyChanged: (b, o, n) => ((ZXingScannerView)b).OnIsScanningChanged());
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get => (MobileBarcodeScanningOptions)GetValue(OptionsProperty); set => SetValue(OptionsProperty, value); }
        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }
        public bool IsAnalyzing { get => (bool)GetValue(IsAnalyzingProperty); set => SetValue(IsAnalyzingProperty, value); }
        public CameraResolution Resolution { get; private set; }

        void OnIsScanningChanged()
        {
            if (IsScanning) Resolution = Options?.CameraResolutionSelector?.Invoke(new List<CameraResolution>(CameraResolutions)) ?? CameraResolutions[1];
        }

        /// <summary>
        /// Only the event is raised here, while the library's RaiseScanResult also sets its Result
        /// property and executes ScanResultCommand.
        /// </summary>
        public void RaiseScanResult(Result result) => OnScanResult?.Invoke(result);

        public bool SendScan(string text)
        {
            if (!IsScanning || !IsAnalyzing) return false;
            int width = Math.Min(Resolution.Width, Resolution.Height), height = Math.Max(Resolution.Width, Resolution.Height), size = width / 2;
            var code = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, size, size);
            var frame = new byte[width * height];
            Array.Fill(frame, (byte)255);
            for (int y = 0; y < code.Height; y++)
                for (int x = 0; x < code.Width; x++)
                    if (code[x, y]) frame[(y + (height - code.Height) / 2) * width + x + (width - code.Width) / 2] = 0;
            var bitmap = new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(frame, width, height, RGBLuminanceSource.BitmapFormat.Gray8)));
            var result = new QRCodeReader().decode(bitmap);
            if (result == null) return false;
            RaiseScanResult(result);
            return true;
        }
    }
}
