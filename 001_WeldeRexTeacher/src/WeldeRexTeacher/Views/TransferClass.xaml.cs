using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    public partial class TransferClass
    {
        public TransferClass()
        {
            InitializeComponent();
        }
    }
}
