/*
 * Messaging enums and models: a system notification's MessageAttach carries a type, a subtype
 * naming the kind of event, and its data as a string.
 */
namespace WeldeRex.Shared.Model
{
    public enum MessageType { All }

    public enum ImMessageType { Server }

    public enum ImMessageSubType
    {
        CommonMessage, StudentReport, PurchaseResult, UpdateHomeworkReview, ClassAdmin, ClassAdminResult, AccountStop, AccountActive
    }

    public class Message
    {
    }

    public class MessageAttach
    {
        public ImMessageType Type { get; set; }
        public ImMessageSubType SubType { get; set; }
        public string Data { get; set; }
    }
}
