// The device's command scan: the visible scanner (ZXingScannerView) sees a code holding TEXT.
using System;
using System.Linq;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Android
{
    public sealed partial class Device
    {
        // "TEXT" (a QR code) or "FORMAT TEXT" (FORMAT a ZXing BarcodeFormat name, e.g. CODE_128 for a card's barcode).
        void Scan(string arg)
        {
            var (first, rest) = Split(arg);
            var format = rest.Length > 0 && Enum.GetNames(typeof(BarcodeFormat)).Contains(first) ? Enum.Parse<BarcodeFormat>(first) : BarcodeFormat.QR_CODE;
            var scanner = Layers().Select(l => l.Page).Reverse().SelectMany(p => Tree(p)).Select(n => n.Element).OfType<ZXingScannerView>().FirstOrDefault();
            if (scanner == null) Print("no scanner on screen");
            else if (!scanner.SendScan(format == BarcodeFormat.QR_CODE ? arg : rest, format)) Print("nothing scanned");
        }
    }
}
