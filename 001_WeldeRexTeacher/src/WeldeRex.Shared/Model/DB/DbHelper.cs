/*
 * Keeps the app's local SQLite store behind one class. The constructor opens the file with
 * DateTime values stored as ticks, sets a busy timeout, creates the SystemConfig, LoginInfo and
 * ServerCommonMessage tables and then records the app version. Most members hand back the
 * connection's Task, while CreateDb, GetSystemConfig, OfflineLogin and UpdateLoginInfo block on
 * Result or Wait. GetSystemConfig and GetUserMessage read WeldeRexApp.LoginInfo.Id, so a logged-in
 * user must be set first. The constructor is protected, so instances come from derived classes,
 * and the static DB property holds the shared one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using WeldeRex.Shared.Service;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace WeldeRex.Shared.Model.DB
{
    public class DbHelper
    {
        #region 单例模式
        public static DbHelper DB { get; set; }
        #endregion
        protected readonly SQLiteAsyncConnection database;

        protected DbHelper(string dbFile)
        {
            // 打开（必要时创建）数据库文件，并准备好增删改查的一些基本操作的方法
            database = new SQLiteAsyncConnection(dbFile, storeDateTimeAsTicks: true);
            // When the database is locked, a statement waits up to five seconds before it fails
            // instead of failing at once.
            database.SetBusyTimeoutAsync(TimeSpan.FromSeconds(5));
            InitDb();
        }

        void InitDb()
        {
            // The tables are created first, so the SystemConfig query in UpdateAppVersion finds
            // its table.
            CreateDb();
            // UpdateAppVersion is async void, so the constructor returns without waiting for the
            // version row to be written.
            UpdateAppVersion();
        }

        /// <summary>
        /// 数据库初始化，创建表
        /// </summary>
        public virtual CreateTablesResult CreateDb()
        {
            // Blocks on Result until every listed table exists; derived classes can override this
            // to add their own types.
            return database.CreateTablesAsync(CreateFlags.None
                , typeof(SystemConfig)
                , typeof(LoginInfo)
                , typeof(ServerCommonMessage)).Result;
        }

        public Task<int> ClearTable(string tableName)
        {
            // Removes every row and returns the count. The name is wrapped in brackets with any ]
            // doubled, so a]b becomes [a]]b], and a null name becomes an empty one.
            return database.ExecuteAsync("DELETE FROM [" + (tableName ?? string.Empty).Replace("]", "]]") + "]");
        }

        public Task<int> ClearAutoIncreLog()
        {
            // sqlite_sequence holds SQLite's AUTOINCREMENT counters, so emptying it makes those
            // tables start numbering again.
            return ClearTable("sqlite_sequence");
        }

        /// <summary>
        /// 返回表中所有数据
        /// </summary>
        /// <returns></returns>
        public Task<List<T>> GetTableDataList<T>() where T : new()
        {
            return database.Table<T>().ToListAsync();
        }

        /// <summary>
        /// 获取系统配置表
        /// </summary>
        /// <returns></returns>
        public SystemConfig GetSystemConfig(string name, string data1)
        {
            // A null or empty data1 drops the Data1 filter and matches on name and current user
            // only. Either branch returns the first matching row or, when none exists, a new
            // unsaved SystemConfig that carries the lookup keys, so callers never get null and
            // must save it themselves, for example through InsertOrUpdate.
            if (!String.IsNullOrEmpty(data1))
            {
                var data = database.QueryAsync<SystemConfig>("SELECT * FROM [SystemConfig] WHERE Name = ? AND UserId = ? AND Data1 = ?", name, WeldeRexApp.LoginInfo.Id, data1).Result;
                if (data == null || data.Count == 0)
                    return new SystemConfig()
                    {
                        Name = name,
                        UserId = WeldeRexApp.LoginInfo.Id,
                        Data1 = data1
                    };
                else
                {
                    return data[0];
                }
            }
            else
            {
                var data = database.QueryAsync<SystemConfig>("SELECT * FROM [SystemConfig] WHERE Name = ? AND UserId = ?", name, WeldeRexApp.LoginInfo.Id).Result;
                if (data == null || data.Count == 0)
                    return new SystemConfig()
                    {
                        Name = name,
                        UserId = WeldeRexApp.LoginInfo.Id
                    };
                else
                {
                    return data[0];
                }
            }
        }

        public Task<int> InsertAllData(IEnumerable items)
        {
            return database.InsertAllAsync(items);
        }

        public Task<int> UpdateAllData(IEnumerable items)
        {
            return database.UpdateAllAsync(items);
        }

        public Task<int> UpdateData(object item)
        {
            return database.UpdateAsync(item);
        }

        public Task<int> InsertOrUpdate(object item)
        {
            return database.InsertOrReplaceAsync(item);
        }

        public Task<int> DeleteData(Object item)
        {
            return database.DeleteAsync(item);
        }

        public async void UpdateAppVersion()
        {
            SystemConfig cfg = null;
            // The app_ver row is not filtered by user, unlike the rows in GetSystemConfig.
            var data = await database.QueryAsync<SystemConfig>("SELECT * FROM [SystemConfig] WHERE Name = ?", "app_ver");
            if (data == null || data.Count == 0)
                cfg = new SystemConfig()
                {
                    Name = "app_ver",
                    Data1 = SystemConfig.InitVersions["app_ver"].ToString()
                };
            else
            {
                cfg = data[0];
            }
            // Writes when the row is missing or its stored number is lower: a stored 1.2 against
            // an InitVersions value of 1.3 is rewritten as 1.3, and an equal or higher value is
            // left alone.
            if (data.Count == 0 || Double.Parse(cfg.Data1) < SystemConfig.InitVersions["app_ver"])
            {
                cfg.Data1 = SystemConfig.InitVersions["app_ver"].ToString();
                await database.InsertOrReplaceAsync(cfg);
            }
        }

        /// <summary>
        /// 根据主键返回实体信息
        /// </summary>
        /// <param name="pk">主键</param>
        /// <returns></returns>
        public Task<T> GetOneFromPk<T>(object pk) where T : new()
        {
            return database.FindAsync<T>(pk);
        }

        public Task<LoginInfo> OfflineLogin(string account, string password)
        {
            // Runs on the thread pool, so the blocking Result below does not hold the caller's
            // thread.
            return Task.Run<LoginInfo>(() =>
            {
                var info = database.FindAsync<LoginInfo>(x => x.Account == account).Result;
                if (info == null)
                    return null;
                // Hashes the given password with the stored salt and compares the result to the
                // stored hash; an unknown account and a mismatch both give null.
                if (MD5.GetMd5String(password + info.Salt) != info.Password)
                {
                    return null;
                }
                return info;
            });
        }

        /// <summary>
        /// 更新用户信息
        /// </summary>
        /// <param name="info">用户信息</param>
        public void UpdateLoginInfo(LoginInfo info)
        {
            // info.Password must hold the plain password on entry. A fresh six-character salt is
            // drawn and the password is replaced by its hash, so passing a record that was already
            // saved would hash the hash and make OfflineLogin fail.
            info.Salt = CommonConstant.RandomString(6);
            info.Password = MD5.GetMd5String(info.Password + info.Salt);
            LoginInfo.UpdateLoginTime();
            database.InsertOrReplaceAsync(info).Wait();
        }

        public Task<List<ServerCommonMessage>> GetUserMessage()
        {
            // Returns only the messages whose ToUser is the logged-in user's id.
            return database.QueryAsync<ServerCommonMessage>("SELECT * FROM [ServerCommonMessage] WHERE ToUser = ?", WeldeRexApp.LoginInfo.Id);
        }
    }
}
