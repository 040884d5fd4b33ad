using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    // The confirmation dialog's kind (DeleteClassConfirm).
    public enum TopicType
    {
        DeleteTopic,
        DoHomeworkTopic,
        UpdateResourceTopic,
        UpdateTopic
    }

    // What CodeScanPage scans: a user's QR code (the account) or a top-up card's barcode.
    public enum QRCodeType
    {
        UserAccount,
        Card
    }

    // One module of a unit with the student's stars (teacher/get_student_stars).
    public class ModuleStarsInfo
    {
        public int id { get; set; }
        public string module_name { get; set; }
        public int stars { get; set; }
        public int is_exist { get; set; }
    }

    // A unit on the sailing page: new content, not yet studied (dimmed), or read.
    public class ClassListItemTemplateSelectors : DataTemplateSelector
    {
        public DataTemplate UnReadTemplate { get; set; }
        public DataTemplate ReadTemplate { get; set; }
        public DataTemplate NewTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws for any item that is not a UnitOpenInfo.
            var unit = (UnitOpenInfo)item;
            // has_new == 1 wins over is_show. Any is_show other than 0 picks ReadTemplate.
            return unit.has_new == 1 ? NewTemplate : unit.is_show == 0 ? UnReadTemplate : ReadTemplate;
        }
    }
}

namespace WeldeRex.Shared.Auth { }
namespace WeldeRex.Shared.Data { }
