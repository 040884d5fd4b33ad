/*
 * sqlite-net table classes: SystemConfig holds named per-user configuration rows with an
 * auto-incremented key, and this part of ServerCommonMessage adds its key and recipient columns.
 */
using System.Collections.Generic;
using SQLite;

namespace WeldeRex.Shared.Model.DB
{
    public class SystemConfig
    {
        public static Dictionary<string, int> InitVersions { get; } = new Dictionary<string, int> { { "app_ver", 1 } };

        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public string Name { get; set; }
        public string UserId { get; set; }
        public string Data1 { get; set; }
    }

    public partial class ServerCommonMessage
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string ToUser { get; set; }
    }
}
