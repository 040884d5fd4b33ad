/*
 * Contracts that the platform projects implement for the shared code: third-party setup, the
 * messaging manager with its callbacks and message observer, file and permission access, and
 * launching another app.
 */
using System.IO;
using System.Threading.Tasks;
using WeldeRex.Shared.Model;

namespace WeldeRex.Shared.Interface
{
    public interface INativeFunction
    {
        void InitThirdPartyLibs();
    }

    public interface IRequestCallback
    {
        /// <summary>
        /// Async results come back through one of three methods: success with a payload object,
        /// failure with an integer code, or an exception as text.
        /// </summary>
        void OnSuccess(object obj);
        void OnFailed(int code);
        void OnException(string ex);
    }

    public interface IMessageObserver
    {
        MessageType MessageType { get; set; }
        void OnMessageReceived(Message message);
        void OnSysNotificationReceived(MessageAttach attach);
    }

    public interface IMessagingManager
    {
        void Init();
        void Login(IRequestCallback callback);
        void Logout();
        void Release();
        IMessageObserver MessageObserver { set; }
        void BackApplication();
        void SetPushNotificationEnable(bool enable);
        void UpdateAvatar(string path, IRequestCallback callback);
        void UpdateUserName(string name, IRequestCallback callback);
    }
}

namespace WeldeRex.Teacher.Interface
{
    public interface IFileHelper
    {
        Task<bool> RequestStoragePermission();
        string GetDbFilePath(string filename);
        Stream LoadFile(string fileName);
        string AppVersionName();
    }
}

namespace WeldeRex.Teacher.Interfaces
{
    public interface IOpenApp
    {
        Task<bool> LaunchApp(string package, string param);
    }
}
