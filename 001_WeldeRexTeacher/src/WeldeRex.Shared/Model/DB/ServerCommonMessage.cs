/*
 * Json.NET maps the snake_case server names onto these properties, for example send_time onto
 * SendTime. sqlite-net stores them as columns, except the ignored LocalTime. IsRead raises
 * PropertyChanged only when it changes, so a bound item can restyle itself once it is marked read.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;

namespace WeldeRex.Shared.Model.DB
{
    public enum ServerMessageType
    {
        System,
        User
    }

    // A message from common/message (stored locally), or a class request shown beside them (Id 0, AttachData = request id).
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public partial class ServerCommonMessage : INotifyPropertyChanged
    {
        private bool _isRead;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; set; }
        public string Content { get; set; }
        public string FromUser { get; set; }
        public long SendTime { get; set; }
        public ServerMessageType Type { get; set; }
        public int AttachData { get; set; }

        public bool IsRead
        {
            get => _isRead;
            set
            {
                if (_isRead == value)
                    return;
                _isRead = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRead)));
            }
        }

        /// <summary>
        /// SendTime is read as Unix seconds and shown in the device's local time zone.
        /// </summary>
        [Ignore, JsonIgnore]
        public DateTime LocalTime => DateTimeOffset.FromUnixTimeSeconds(SendTime).LocalDateTime;
    }
}
