// Stands in for ZXing.Net.Mobile.Forms' ZXingBarcodeImageView: an Image that encodes BarcodeValue with ZXing.Net (format and EncodingOptions).
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    // Device: Matrix (null while BarcodeValue is empty) holds the encoded modules; EncodedValue is the text it holds.
    public partial class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView),
            BarcodeFormat.QR_CODE, propertyChanged: (b, o, n) => ((ZXingBarcodeImageView)b).Encode());
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView),
            null, propertyChanged: (b, o, n) => ((ZXingBarcodeImageView)b).Encode());
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView),
            null, propertyChanged: (b, o, n) => ((ZXingBarcodeImageView)b).Encode(), defaultValueCreator: b => new EncodingOptions());

        public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }
        public string BarcodeValue { get => (string)GetValue(BarcodeValueProperty); set => SetValue(BarcodeValueProperty, value); }
        public EncodingOptions BarcodeOptions { get => (EncodingOptions)GetValue(BarcodeOptionsProperty); set => SetValue(BarcodeOptionsProperty, value); }
        public BitMatrix Matrix { get; private set; }
        public string EncodedValue { get; private set; }

        /// <summary>
        /// Only the matrix is computed here and Image.Source is not set, whereas the library's
        /// renderers draw the encoded barcode into the native image view.
        /// </summary>
        void Encode()
        {
            var options = BarcodeOptions ?? new EncodingOptions();
            Matrix = string.IsNullOrEmpty(BarcodeValue) ? null
                : new MultiFormatWriter().encode(BarcodeValue, BarcodeFormat, options.Width, options.Height, options.Hints);
            EncodedValue = Matrix == null ? null : BarcodeValue;
            OnPropertyChanged(nameof(Matrix));
        }
    }
}
