/*
 * Shows a popup page with a QR code that is built in code the first time a binding context
 * arrives. The code's value is bound to QRCodeValue on the view model, and the view is placed
 * first in the code container. Once it is placed, the view model's loading flag is cleared.
 */
using FFImageLoading.Forms;
using WeldeRex.Shared.Control;
using WeldeRex.Teacher.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public partial class UserInformationsPage : CustomPopupPage
    {
        private UserInformationsPageViewModel _vm;
        private ZXing.Net.Mobile.Forms.ZXingBarcodeImageView _zxing;

        public UserInformationsPage()
        {
			InitializeComponent();
		}
        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _vm = BindingContext as UserInformationsPageViewModel;
             
            if (_zxing == null)
            {
                // Waits 400 ms on iOS and 100 ms elsewhere before building; being async void,
                // nothing awaits this.
                await Task.Delay(Device.RuntimePlatform == Device.iOS ? 400 : 100);
                SetQrCode();
            }

        }

        private void SetQrCode()
        {
            // A second context change during the delay also reaches here, so only the first call
            // builds the view.
            if (_zxing != null) return;
            _zxing = new ZXing.Net.Mobile.Forms.ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                Aspect = Aspect.AspectFit
            };
            _zxing.BarcodeOptions.Margin = 1;
            // Renders at 600×600 pixels, which AspectFit then scales into the smaller size
            // requested below.
            _zxing.BarcodeOptions.Width = 600;
            _zxing.BarcodeOptions.Height = 600;

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                _zxing.HeightRequest = 300;
                _zxing.WidthRequest = 300;
            }
            else
            {
                _zxing.HeightRequest = 200;
                _zxing.WidthRequest = 200;
            }

            _zxing.SetBinding(ZXing.Net.Mobile.Forms.ZXingBarcodeImageView.BarcodeValueProperty, "QRCodeValue");

            // Index 0 puts the code ahead of the container's other children; it inherits the
            // page's binding context.
            _codeContainer.Children.Insert(0, _zxing);

            _vm.IsLoading = false;
        }
    }
}
