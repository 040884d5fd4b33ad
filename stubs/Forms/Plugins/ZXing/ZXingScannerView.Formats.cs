// Stands in for ZXing.Net.Mobile.Forms' ZXingScannerView seeing codes other than QR (a card's 1-D barcode): decoded with ZXing.Net.
using System;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public partial class ZXingScannerView
    {
        // Device: the camera sees a code of the given format holding text, drawn in the middle of a frame of the picked resolution.
        public bool SendScan(string text, BarcodeFormat format)
        {
            if (format == BarcodeFormat.QR_CODE) return SendScan(text);
            if (!IsScanning || !IsAnalyzing) return false;
            int width = Math.Min(Resolution.Width, Resolution.Height), height = Math.Max(Resolution.Width, Resolution.Height);
            var code = new MultiFormatWriter().encode(text, format, width * 3 / 4, height / 8);
            var frame = new byte[width * height];
            Array.Fill(frame, (byte)255);
            for (int y = 0; y < code.Height; y++)
                for (int x = 0; x < code.Width; x++)
                    if (code[x, y]) frame[(y + (height - code.Height) / 2) * width + x + (width - code.Width) / 2] = 0;
            var result = new MultiFormatReader().decode(new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(frame, width, height, RGBLuminanceSource.BitmapFormat.Gray8))));
            if (result == null) return false;
            RaiseScanResult(result);
            return true;
        }
    }
}
