/*
 * An account row stored with sqlite-net, plus static login state for the whole app. DoLoginAsync
 * either checks the local database when offline, or sends the account, password and role to the
 * server. On success it puts the returned token into RestService and saves the record with the
 * entered account and password added. Update repeats an online login for the current user to
 * refresh Actived, then raises Updated whether or not the login succeeded.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;
using WeldeRex.Shared.Model.DB;
using WeldeRex.Shared.Service;

namespace WeldeRex.Shared.Model
{
    public enum RoleType
    {
        GeneralTeacher = 2,
        JiaoWuTeacher = 3
    }

    public class LoginInfo
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public string Salt { get; set; }
        public bool Actived { get; set; }
        public string Token { get; set; }

        /// <summary>
        /// Sent as the numeric role: "2" for GeneralTeacher and "3" for JiaoWuTeacher.
        /// </summary>
        public static string Role => ((int)RoleType).ToString();

        public static RoleType RoleType { get; set; } = RoleType.GeneralTeacher;

        public static DateTime LastLoginTime { get; private set; }

        public static event Action Updated;

        public static void UpdateLoginTime()
        {
            LastLoginTime = DateTime.Now;
        }

        public static async Task<RequestResult> DoLoginAsync(string account, string password, bool offline)
        {
            if (offline)
            {
                // With no database open, offline login fails with the same message as a wrong
                // password.
                var stored = DbHelper.DB == null ? null : await DbHelper.DB.OfflineLogin(account, password);
                return stored == null
                    ? new RequestResult(RequestResultCode.Failed, "用户名或密码错误")
                    : new RequestResult(RequestResultCode.Success, JsonConvert.SerializeObject(stored));
            }
            var result = await RestService.SendRequest(new Dictionary<string, string>
            {
                { "account", account },
                { "password", password },
                { "role", Role }
            }, "account", "login");
            if (result.Code == RequestResultCode.Success)
            {
                var info = JsonConvert.DeserializeObject<LoginInfo>(result.Data.ToString());
                RestService.Token = info.Token;
                // The account and password come from the arguments, not from the response, and are
                // set before the row is saved.
                info.Account = account;
                info.Password = password;
                DbHelper.DB?.UpdateLoginInfo(info);
            }
            return result;
        }

        public static async void Update()
        {
            var current = WeldeRexApp.LoginInfo;
            if (current == null)
                return;
            var result = await DoLoginAsync(current.Account, current.Password, false);
            // Only Actived is taken from the new response; the token was already updated inside
            // DoLoginAsync.
            if (result.Code == RequestResultCode.Success)
                current.Actived = JsonConvert.DeserializeObject<LoginInfo>(result.Data.ToString()).Actived;
            Updated?.Invoke();
        }
    }
}
