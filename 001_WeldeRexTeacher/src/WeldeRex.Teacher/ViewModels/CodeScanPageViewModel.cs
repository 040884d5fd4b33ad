/*
 * Runs the scanning popup. Init takes the QRCodeType to scan for and changes the hint text for
 * cards. ScanResultCommand closes the popup and returns a CodeScanResult with that type and the
 * scanned text. BackCommand closes it with null, so the caller can tell a cancel from a result.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;

using FreshMvvm;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Service;
using WeldeRex.Shared;
using Newtonsoft.Json;
using WeldeRex.Shared.Model;

using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace WeldeRex.Teacher
{
    /// <summary>
    /// Result passed back by the popup: the scan type it was opened with, plus the scanned content
    /// as text.
    /// </summary>
    public class CodeScanResult
    {
        public QRCodeType CodeType { get; set; }

        public string CodeContent { get; set; } = string.Empty;
    }

    public class CodeScanPageViewModel : FreshBasePageModel
    {
        private string tipText = "请对准用户二维码进行扫描";
        public string TipText
        {
            get { return tipText; }
            set
            {
                if (string.Equals(tipText, value, StringComparison.Ordinal))
                    return;
                tipText = value;
                RaisePropertyChanged(nameof(TipText));
            }
        }

        private QRCodeType _scanningType;
        private bool _isLoading;

        public override void Init(object initData)
        {
            base.Init(initData);
            // initData must be a boxed QRCodeType; any other type makes this unboxing cast throw.
            _scanningType = (QRCodeType)initData;
            if (_scanningType == QRCodeType.Card)
            {
                TipText = "请正向对准充值卡条形码进行扫描";
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return new FreshAwaitCommand(async (args, tcs) => {
                    await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(null);
                    tcs.SetResult(true);
                });
            }
        }

        public ICommand ScanResultCommand
        {
            get
            {
                return new FreshAwaitCommand(async (result, tcs) =>
                {
                    // _isLoading is set before the delay and never cleared here, so only the first
                    // scan result on this page closes the popup and later ones are ignored.
                    if (_isLoading)
                        return;
                    _isLoading = true;
                    await Task.Delay(300);
                    // result.ToString() turns whatever the scanner passed into the text stored in
                    // CodeContent.
                    await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(new CodeScanResult
                    {
                        CodeType = _scanningType,
                        CodeContent = result.ToString()
                    });
                    tcs.SetResult(true);
                });
            }
        }
    }
}
