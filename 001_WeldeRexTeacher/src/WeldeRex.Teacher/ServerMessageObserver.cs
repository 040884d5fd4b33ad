/*
 * Reacts to server system notifications: any attachment whose Type is not Server is dropped, and
 * the rest are dispatched by SubType. Common messages and class-admin requests pass their Data to
 * GlobalData.Current, a class-admin result refreshes the class list, and account stop or
 * activation refreshes LoginInfo. OnMessageReceived does nothing.
 */
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Model;

namespace WeldeRex.Teacher
{
    public class ServerMessageObserver : IMessageObserver
    {
        public MessageType MessageType { get; set; } = MessageType.All;

        public void OnMessageReceived(Message message)
        {
        }

        public void OnSysNotificationReceived(MessageAttach attach)
        {
            if (attach.Type != ImMessageType.Server)
            {
                return;
            }

            switch (attach.SubType)
            {
                case ImMessageSubType.CommonMessage:
                    GlobalData.Current.RaiseCommonMessageAdded(attach.Data);
                    break;

                case ImMessageSubType.StudentReport:
                case ImMessageSubType.PurchaseResult:
                case ImMessageSubType.UpdateHomeworkReview:
                    // These sub-types, like any unlisted ones, are accepted and deliberately left
                    // without action here.
                    break;

                case ImMessageSubType.ClassAdmin:
                    GlobalData.Current.RaiseAdminRequestAdded(attach.Data);
                    break;

                case ImMessageSubType.ClassAdminResult:
                    // The refresh runs only when the running Application is this project's App;
                    // otherwise the result is ignored.
                    if (Xamarin.Forms.Application.Current is App)
                    {
                        (Xamarin.Forms.Application.Current as App).UpdateClassList();
                    }
                    break;

                case ImMessageSubType.AccountStop:
                case ImMessageSubType.AccountActive:
                    LoginInfo.Update();
                    break;
            }
        }
    }
}
