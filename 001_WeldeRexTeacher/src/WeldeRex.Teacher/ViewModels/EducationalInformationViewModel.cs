/*
 * Lists education-office items in a popup and lets the teacher approve, reject or delete them. On
 * a worker thread, LoadNews fetches pending admin requests from "class/man_request" and maps them
 * to ServerCommonMessage entries, fetches common messages from "common/message" and stores them in
 * the local database. It then shows the requests followed by all locally cached user messages. Two
 * GlobalData events add single new items at the top, and UpdateBadge reconciles the shared badge
 * counters with the unread count. An Id above zero is treated as a database-stored message and any
 * other Id as an admin request, which decides which commands act on a tapped item.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.GlobalData;
using WeldeRex.Shared.Model.DB;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class EducationalInformationViewModel : FreshMvvm.FreshBasePageModel
    {
        private bool isDetail;
        public bool IsDetail
        {
            get => isDetail;
            set
            {
                if (isDetail == value)
                    return;
                isDetail = value;
                RaisePropertyChanged(nameof(IsDetail));
            }

        }

        private ObservableCollection<ServerCommonMessage> _news;
        public ObservableCollection<ServerCommonMessage> News
        {
            get => _news;
            set
            {
                if (Equals(_news, value))
                    return;
                _news = value;
                RaisePropertyChanged(nameof(News));
            }
        }

        private ServerCommonMessage lastTappedNews;
        public ServerCommonMessage LastTappedNews
        {
            get => lastTappedNews;
            set
            {
                if (Equals(lastTappedNews, value))
                    return;
                lastTappedNews = value;
                RaisePropertyChanged(nameof(LastTappedNews));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            LoadNews();
        }

        public async void LoadNews()
        {
            IsDetail = false;
            // The blocking .Result and .Wait calls run inside Task.Run, so the UI thread only
            // awaits the finished list.
            List<ServerCommonMessage> list = await Task.Run(() =>
            {
                //从服务器下载消息
                var res = RestService.SendRequest(new Dictionary<string, string>
                {
                    {"op","0" }
                }, "class", "man_request",false).Result;
                List<EducationalNews> newsList;
                if (res.Code == RequestResultCode.Success)
                {
                    newsList = JsonConvert.DeserializeObject<List<EducationalNews>>(res.Data.ToString());
                    if (newsList == null)
                    {
                        newsList = new List<EducationalNews>();
                    }
                    // Requests are shown newest first by SendTime; a failed request or a null body
                    // yields no requests, and no alert is shown.
                    newsList = newsList.OrderByDescending(x => x.SendTime).ToList();
                }
                else
                {
                    newsList = new List<EducationalNews>();
                }
                // Mapped entries set no Id, only AttachData holding the request id, which
                // YesCommand and NoCommand later send back to the server.
                var ret = new List<ServerCommonMessage>(newsList.Select(x => new ServerCommonMessage
                {
                    AttachData = x.Id,
                    Title = x.NewsDetail,
                    Content = x.NewsDetail,
                    FromUser = x.SenderName,
                    SendTime = x.SendTime,
                    Type = ServerMessageType.User
                }));
                //从服务器下载消息
                res = RestService.SendRequest(null, "common", "message", false).Result;
                List<ServerCommonMessage> messages;
                if (res.Code == RequestResultCode.Success)
                {
                    messages = JsonConvert.DeserializeObject<List<ServerCommonMessage>>(res.Data.ToString());
                    if (messages == null)
                        messages = new List<ServerCommonMessage>();
                }
                else
                {
                    messages = new List<ServerCommonMessage>();
                }

                //将服务器消息插入数据库
                foreach (var m in messages)
                {
                    // Messages are stored rather than added to ret directly. They reach the screen
                    // through the GetUserMessage read that follows, together with earlier cached
                    // messages.
                    DbHelper.DB.InsertOrUpdate(m).Wait();
                }
                return ret;
            });
            //获取本地缓存
            var local = await DbHelper.DB.GetUserMessage();
            // Cached messages are appended after the requests, so requests stay at the top
            // whatever their times.
            list.AddRange(local);
            News = new ObservableCollection<ServerCommonMessage>(list);

            //新的教务管理消息
            GlobalData.Current.AdminRequestAdded -= Current_AdminRequestAdded;
            GlobalData.Current.CommonMessageAdded -= Current_CommonMessageAdded;
            GlobalData.Current.AdminRequestAdded += Current_AdminRequestAdded;
            GlobalData.Current.CommonMessageAdded += Current_CommonMessageAdded;
            //更新教务红点
            UpdateBadge();
        }

        private async void Current_AdminRequestAdded(string id)
        {
            // Fetches just the request with the given id and uses only the first element of the
            // result; a failure or an empty result inserts nothing.
            var msg = await Task.Run(() =>
            {
                //从服务器下载消息
                var res = RestService.SendRequest(new Dictionary<string, string>
                {
                    {"op","0" },
                    {"id", id }
                }, "class", "man_request", false).Result;
                if (res.Code == RequestResultCode.Success)
                {
                    List<EducationalNews> newsList = JsonConvert.DeserializeObject<List<EducationalNews>>(res.Data.ToString());
                    if (newsList != null && newsList.Count > 0)
                    {
                        //解析信息
                        var news = newsList[0];
                        return new ServerCommonMessage
                        {
                            AttachData = news.Id,
                            Title = news.NewsDetail,
                            Content = news.NewsDetail,
                            FromUser = news.SenderName,
                            SendTime = news.SendTime,
                            Type = ServerMessageType.User
                        };
                    }
                }
                return null;
            });
            if (msg != null)
                News.Insert(0, msg);
        }

        private async void Current_CommonMessageAdded(string id)
        {
            var msg = await Task.Run(async () =>
            {
                //从服务器下载消息
                var res = await RestService.SendRequest(new Dictionary<string, string>
                {
                    { "id",id }
                }, "common", "message", false);
                List<ServerCommonMessage> notifications;
                if (res.Code == RequestResultCode.Success)
                {
                    notifications = JsonConvert.DeserializeObject<List<ServerCommonMessage>>(res.Data.ToString());
                    if (notifications == null)
                    {
                        notifications = new List<ServerCommonMessage>();
                    }
                }
                else
                {
                    notifications = new List<ServerCommonMessage>();
                }
                //将服务器消息插入数据库
                if (notifications.Count > 0)
                {
                    // Only the first returned message is stored and shown.
                    DbHelper.DB.InsertOrUpdate(notifications[0]).Wait();
                    return notifications[0];
                }
                return null;
            });
            // The Id check skips a message already in the list, so a repeated event does not
            // duplicate it.
            if (msg != null && !News.Any(x => x.Id == msg.Id))
                News.Insert(0, msg);
        }

        private void UpdateBadge()
        {
            // Counts every admin request (Id 0), read or not, plus every unread stored message,
            // then shifts JiaoWuBadge by the change in AdminRequestBadge. For example, JiaoWuBadge
            // 5 and AdminRequestBadge 3 with a new count of 4 give JiaoWuBadge 6 and
            // AdminRequestBadge 4.
            int count = News.Count(x => x.Id == 0 || !x.IsRead);
            GlobalData.Current.JiaoWuBadge = GlobalData.Current.JiaoWuBadge - GlobalData.Current.AdminRequestBadge + count;
            GlobalData.Current.AdminRequestBadge = count;
        }

        #region mvvm
        /// <summary>
        /// 关闭消息界面
        /// </summary>
        public ICommand ClosedCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {
                    // The handlers are detached before closing so events no longer reach this view
                    // model; the popup returns true to its opener.
                    GlobalData.Current.AdminRequestAdded -= Current_AdminRequestAdded;
                    GlobalData.Current.CommonMessageAdded -= Current_CommonMessageAdded;
                    await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(true, true);
                    tcs.SetResult(true);
                });
            }
        }

        //列表点击事件
        public Command ItemTappedCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (LastTappedNews != null)
                    {
                        // Any tapped item is marked read, but only stored messages (Id above zero)
                        // are written back to the database. Requests stay in the badge count,
                        // since UpdateBadge counts Id 0 entries whether read or not.
                        LastTappedNews.IsRead = true;
                        if (LastTappedNews.Id > 0)
                        {
                            await DbHelper.DB.UpdateData(LastTappedNews);
                        }
                        UpdateBadge();
                    }
                    // The detail view is shown even when no item is selected.
                    IsDetail = true;
                });
            }
        }
        public Command BackCommand
        {
            get
            {
                return new Command(() =>
                {
                    IsDetail = false;
                });
            }
        }
        //同意
        public ICommand YesCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {
                    // Only admin requests can be approved; a stored message or no selection
                    // completes the command without a request.
                    if (LastTappedNews == null || LastTappedNews.Id > 0)
                    {
                        tcs.SetResult(true);
                        return;
                    }
                    // Flag 1 approves the request identified by AttachData; NoCommand sends flag 2
                    // to reject it.
                    RequestResult rr = await RestService.SendRequest(new Dictionary<string, string>
                    {
                        {"op","1"},
                        { "id", LastTappedNews.AttachData.ToString() },
                        { "flag", "1" }
                    }, "class", "man_request", false);
                    if (rr.Code == RequestResultCode.Success)
                    {
                        IsDetail = false;
                        // Both counters drop by one but never below zero, and the item leaves both
                        // the list and the selection without a full UpdateBadge recount.
                        GlobalData.Current.AdminRequestBadge = System.Math.Max(0, GlobalData.Current.AdminRequestBadge - 1);
                        GlobalData.Current.JiaoWuBadge = System.Math.Max(0, GlobalData.Current.JiaoWuBadge - 1);
                        var msg = LastTappedNews;
                        LastTappedNews = null;
                        News.Remove(msg);
                    }
                    else
                    {
                        await CoreMethods.DisplayAlert("错误", rr.Data.ToString(), "确定");
                    }

                    tcs.SetResult(true);
                });
            }
        }
        //拒绝
        public ICommand NoCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {
                    // Same guard as YesCommand: only admin requests can be rejected.
                    if (LastTappedNews == null || LastTappedNews.Id >0)
                    {
                        tcs.SetResult(true);
                        return;
                    }
                    RequestResult rr = await RestService.SendRequest(new Dictionary<string, string>
                    {
                        {"op","1"},
                        { "id", LastTappedNews.AttachData.ToString() },
                        { "flag", "2" }
                    }, "class", "man_request", false);
                    if (rr.Code == RequestResultCode.Success)
                    {
                        IsDetail = false;
                        // Same badge and list bookkeeping as approval.
                        GlobalData.Current.AdminRequestBadge = System.Math.Max(0, GlobalData.Current.AdminRequestBadge - 1);
                        GlobalData.Current.JiaoWuBadge = System.Math.Max(0, GlobalData.Current.JiaoWuBadge - 1);
                        var msg = LastTappedNews;
                        LastTappedNews = null;
                        News.Remove(msg);
                    }
                    else
                    {
                        await CoreMethods.DisplayAlert("错误", rr.Data.ToString(), "确定");
                    }

                    tcs.SetResult(true);
                });
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {
                    // Only stored messages are deleted, from the database and then from the list.
                    // For an admin request or no selection the command only returns to the list
                    // view, and badges are not recounted.
                    IsDetail = false;
                    if (LastTappedNews != null && LastTappedNews.Id >0)
                    {
                        await DbHelper.DB.DeleteData(LastTappedNews);
                        var msg = LastTappedNews;
                        LastTappedNews = null;
                        News.Remove(msg);
                    }
                    tcs.SetResult(true);
                });
            }
        }
        #endregion
    }
}
