/*
 * Tests the messaging manager, the server-notification observer and the chat page against the test
 * server, covering poll timing, the thread of delivery and effects seen from a second process.
 * Recorder turns observer and request callbacks into strings and tags any that do not arrive on
 * the thread named "UI". HostProcess starts another app instance as a child process on the same
 * server but with its own data folder. It sends commands on standard input and reads output lines
 * until its sync marker comes back. Several tests assert after "wait 4" and again after "wait 1"
 * to pin down when the poll delivers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Linq;
using System.Threading;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Model.DB;
using WeldeRex.Shared.Service;
using WeldeRex.Teacher;
using Xamarin.Forms;
using Xunit;

namespace WeldeRex.Tests
{
    // Issue 11: the messaging service, the server's notifications and the chat page.
    [Collection("app")]
    public class MessagingTests
    {
        /// <summary>
        /// Records only system notifications and request outcomes; chat messages are ignored, and
        /// MessageType All subscribes to every kind.
        /// </summary>
        sealed class Recorder : IMessageObserver, IRequestCallback
        {
            public readonly List<string> Seen = new List<string>();
            public MessageType MessageType { get; set; } = MessageType.All;
            public void OnMessageReceived(Message message) { }
            public void OnSysNotificationReceived(MessageAttach attach) => Add(attach.SubType + ":" + attach.Data);
            public void OnSuccess(object obj) => Add("ok:" + obj);
            public void OnFailed(int code) => Add("failed:" + code);
            public void OnException(string ex) => Add("exception");
            /// <summary>
            /// An entry gets no suffix only when it was added on the "UI" thread, so a plain entry
            /// shows the callback was marshalled there.
            /// </summary>
            void Add(string s) => Seen.Add(s + (Thread.CurrentThread.Name == "UI" ? "" : " (off the UI thread)"));
        }

        // The app in another process (examples/AndroidHost) on the same server, with its own data folder.
        sealed class HostProcess : IDisposable
        {
            readonly Process _process;
            /// <summary>
            /// Filled by the output event handler on another thread; Run takes lines from it with a
            /// timeout.
            /// </summary>
            readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
            /// <summary>
            /// A fresh temp folder per instance, so the child's data never mixes with the test
            /// app's or with another run.
            /// </summary>
            readonly string _home = Path.Combine(Path.GetTempPath(), "welderex-host-" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// Counter that makes each marker unique, so a late echo from an earlier Run cannot end
            /// a later one.
            /// </summary>
            int _sync;

            public HostProcess(string server)
            {
                var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll") + "\"")
                {
                    RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
                    StandardOutputEncoding = Encoding.UTF8, StandardInputEncoding = new UTF8Encoding(false),
                };
                // The child reads the server URL and its data folder from these variables.
                start.Environment["WELDEREX_SERVER"] = server;
                start.Environment["WELDEREX_HOME"] = _home;
                _process = Process.Start(start);
                // A null Data marks the end of the stream and is skipped; the handler is attached
                // before BeginOutputReadLine so no line is missed.
                _process.OutputDataReceived += (s, e) => { if (e.Data != null) _lines.Add(e.Data); };
                _process.BeginOutputReadLine();
            }

            // Runs the commands, then an unknown one as a marker, and returns what was printed before the marker.
            public string Run(params string[] commands)
            {
                // The child answers an unknown command with this text, which is used as the end of
                // this batch's output.
                var marker = "unknown command: sync" + ++_sync;
                foreach (var c in commands.Append("sync" + _sync))
                    _process.StandardInput.WriteLine(c);
                var output = new List<string>();
                // Waits up to 120 seconds for each line; on timeout it returns what it has
                // collected instead of throwing, and the marker line itself is dropped.
                while (_lines.TryTake(out var line, TimeSpan.FromSeconds(120)) && line != marker)
                    output.Add(line);
                return string.Join("\n", output);
            }

            public void Dispose()
            {
                // Asks the child to quit, kills it after 30 seconds, then removes its data folder
                // recursively.
                _process.StandardInput.WriteLine("quit");
                if (!_process.WaitForExit(30000))
                    _process.Kill();
                Directory.Delete(_home, true);
            }
        }

        /// <summary>
        /// Resolved through DependencyService on each access instead of being cached.
        /// </summary>
        static IMessagingManager Manager => DependencyService.Get<IMessagingManager>();

        static int Id(AppSession app, string phone) => app.Server.State.FindTeacher(phone).Id;

        [Fact]
        public void PollingDeliversEachNotificationOnTheUiThreadUntilLogout()
        {
            using var app = AppSession.LogIn("13800000004");
            var recorder = new Recorder();
            app.Device.Run(() => Manager.MessageObserver = recorder);
            app.Run("wait 5");
            // Clears what the first poll after login delivered, so only the notifications added
            // below are counted.
            recorder.Seen.Clear();
            var id = Id(app, "13800000004");
            var message = app.Server.State.AddMessage(id, "通知", "明天开会");
            app.Server.State.SetActived(id, false);

            app.Run("wait 4");
            // Nothing arrives after four seconds; both arrive after five, in the order they were
            // queued, and the server no longer holds them.
            Assert.Empty(recorder.Seen);
            app.Run("wait 1");
            Assert.Equal(new[] { "CommonMessage:" + message.Id, "AccountStop:" + id }, recorder.Seen);
            Assert.Empty(app.Server.State.NotificationsOf(id));

            app.Device.Run(() => Manager.Logout());
            app.Server.State.SetActived(id, true);
            // After Logout, polling stops: the new notification stays queued on the server and the
            // recorder still holds only the two earlier entries.
            app.Run("wait 30");
            Assert.Equal(2, recorder.Seen.Count);
            Assert.Single(app.Server.State.NotificationsOf(id));
        }

        [Fact]
        public void NameAndAvatarFailuresReachTheCallback()
        {
            using var app = AppSession.LogIn("13800000004");
            var recorder = new Recorder();
            var text = Path.Combine(app.Home, "notes.txt");
            File.WriteAllText(text, "x");

            app.Device.Run(() => Manager.UpdateUserName("", recorder));
            app.Device.Run(() => Manager.UpdateAvatar(text, recorder));
            app.Device.Run(() => Manager.UpdateAvatar(Path.Combine(app.Home, "missing.png"), recorder));

            // An empty name and a non-image file each fail with code 1, and a missing file goes to
            // OnException, all in call order.
            Assert.Equal(new[] { "failed:1", "failed:1", "exception" }, recorder.Seen);
        }

        [Fact]
        public void ObserverDispatchesServerNotificationsBySubType()
        {
            using var app = AppSession.LogIn("13800000004");
            var id = Id(app, "13800000004");
            var events = new List<string>();
            var observer = new ServerMessageObserver();
            Action updated = () => events.Add("updated " + WeldeRexApp.LoginInfo.Actived);
            Action<string> message = d => events.Add("message " + d), request = d => events.Add("request " + d);
            app.Device.Run(() =>
            {
                GlobalData.Init();
                // Resets the badges so the counts below come only from these notifications.
                GlobalData.Current.AdminRequestBadge = GlobalData.Current.JiaoWuBadge = 0;
                GlobalData.Current.CommonMessageAdded += message;
                GlobalData.Current.AdminRequestAdded += request;
                LoginInfo.Updated += updated;
            });
            // Every notification carries the same Data, so events show which handler ran for which
            // subtype.
            void Send(ImMessageType type, ImMessageSubType sub) =>
                app.Device.Run(() => observer.OnSysNotificationReceived(new MessageAttach { Type = type, SubType = sub, Data = "7" }));

            Send(ImMessageType.Server, ImMessageSubType.CommonMessage);
            Send(ImMessageType.Server, ImMessageSubType.ClassAdmin);
            Assert.Equal(new[] { "message 7", "request 7" }, events);
            // The common message and the admin request each raise both badges, so each badge ends
            // at 2.
            Assert.Equal(2, GlobalData.Current.AdminRequestBadge);
            Assert.Equal(2, GlobalData.Current.JiaoWuBadge);

            // These subtypes, and a non-Server type, raise none of the three events.
            foreach (var ignored in new[] { ImMessageSubType.StudentReport, ImMessageSubType.PurchaseResult, ImMessageSubType.UpdateHomeworkReview })
                Send(ImMessageType.Server, ignored);
            Send((ImMessageType)1, ImMessageSubType.CommonMessage);
            Assert.Equal(2, events.Count);

            // Account stop and activation reload LoginInfo, and the handler reads Actived after
            // the reload, so each event reflects the server value set just before it.
            app.Server.State.SetActived(id, false);
            Send(ImMessageType.Server, ImMessageSubType.AccountStop);
            app.Server.State.SetActived(id, true);
            Send(ImMessageType.Server, ImMessageSubType.AccountActive);
            // Handlers are removed before asserting, so a failure does not leave them attached to
            // the shared objects for later tests.
            LoginInfo.Updated -= updated;
            GlobalData.Current.CommonMessageAdded -= message;
            GlobalData.Current.AdminRequestAdded -= request;
            Assert.Equal(new[] { "updated False", "updated True" }, events.Skip(2));
        }

        [Fact]
        public void ADeleteRequestReachesTheDeanAndTheDecisionReloadsTheRequestersShelf()
        {
            using var dean = AppSession.LogIn("13800000001");
            // The dean's badge starts at 1, from the request already pending.
            Assert.Equal(1, GlobalData.Current.JiaoWuBadge);
            using var teacher = new HostProcess(dean.Server.Url);
            var shelf = teacher.Run(AppSession.LogInCommands("13800000002").Append("show").ToArray());
            Assert.Contains("Label [ClassLabel] \"三年级一班\"", shelf);
            Assert.Contains("alert 提示: 班级删除申请提交成功，等待教务长处理",
                teacher.Run("tap 三年级一班", "tap _menu", "tap Delete", "tap 确认"));
            teacher.Run("answer 确定", "tap t_fanhui.png");

            // The new request reaches the dean on the next poll, between four and five seconds
            // later.
            dean.Run("wait 4");
            Assert.Equal(1, GlobalData.Current.JiaoWuBadge);
            dean.Run("wait 1");
            Assert.Equal(2, GlobalData.Current.JiaoWuBadge);
            Assert.Equal(2, GlobalData.Current.AdminRequestBadge);

            dean.Run("tap jiaowuguanli.png", "tap educationalNews.png", "tap 李晓燕请求将三年级一班班级删除", "tap yes.png");
            Assert.Null(dean.Server.State.Class(101));
            // The teacher's shelf still shows the class right after approval, and it reloads
            // without the deleted class only after the teacher's own poll.
            Assert.Contains("三年级一班", teacher.Run("show"));
            var reloaded = teacher.Run("wait 5", "show");
            Assert.Contains("page ClassShowPage", reloaded);
            Assert.DoesNotContain("三年级一班", reloaded);
            Assert.Contains("三年级二班", reloaded);
        }

        [Fact]
        public void AServerMessageAppearsInTheOpenMessageListAndIsStoredLocally()
        {
            using var app = AppSession.LogIn("13800000001");
            app.Run("tap jiaowuguanli.png", "tap educationalNews.png");
            var message = app.Server.State.AddMessage(Id(app, "13800000001"), "放假通知", "下周一放假");
            // A message added while the list is open appears only after the poll and is saved to
            // the local database with the same id and title.
            Assert.DoesNotContain("放假通知", app.Run("wait 4", "show"));
            var screen = app.Run("wait 1", "show");
            Assert.Contains("popup EducationalInformation", screen);
            Assert.Contains("Label \"放假通知\"", screen);
            Assert.Contains(DbHelper.DB.GetUserMessage().Result, m => m.Id == message.Id && m.Title == "放假通知");
        }

        [Fact]
        public void StoppingOrActivatingTheAccountRefreshesLoginInfoAndTheShelf()
        {
            using var app = AppSession.LogIn("13800000002");
            var id = Id(app, "13800000002");
            Assert.Contains("ding_tianjia.png", app.Run("show"));

            app.Server.State.SetActived(id, false);
            var stopped = app.Run("wait 5", "show");
            Assert.False(WeldeRexApp.LoginInfo.Actived);
            // While the account is stopped, the add button is hidden but the existing classes stay
            // listed, and activating brings the button back.
            Assert.DoesNotContain("ding_tianjia.png", stopped);
            Assert.Contains("三年级一班", stopped);

            app.Server.State.SetActived(id, true);
            Assert.Contains("ding_tianjia.png", app.Run("wait 5", "show"));
            Assert.True(WeldeRexApp.LoginInfo.Actived);
        }

        [Fact]
        public void TheChatWithTheDeanOpensFromTheJiaoWuButtonAndBackReturns()
        {
            using var app = AppSession.LogIn("13800000002");
            // For a teacher who is not the dean, the same button opens the conversation page
            // instead of the overview.
            var chat = app.Run("tap jiaowuguanli.png", "show");
            Assert.Contains("page ConversationPage", chat);
            Assert.Contains("ChatSession [_chatSession]", chat);
            Assert.Contains("Label \"1001\"", chat);
            // The badge is set first so the assertion below shows that leaving the chat clears it.
            GlobalData.Current.JiaoWuBadge = 1;
            Assert.Contains("alert 提示: 返回了", app.Run("tap 返回"));
            Assert.Contains("page ClassShowPage", app.Run("answer 确定", "show"));
            Assert.Equal(0, GlobalData.Current.JiaoWuBadge);
        }
    }
}
