/*
 * Notice item read from JSON with snake_case keys and bindable through PropertyChanged. NewsDetail
 * is read-only text built lazily from OPCode, SenderName, ClassName and ToName and cached in
 * _detail. The setters of those four properties clear the cache and raise NewsDetail before their
 * own change, so a bound view rereads it and gets text built from the new values. Id and SendTime
 * leave the cache alone because the text does not use them. JSON deserialization goes through the
 * same setters, so the cache starts empty and is built on the first read.
 */
using WeldeRex.Shared.Util;
using Newtonsoft.Json;
using System.ComponentModel;

namespace WeldeRex.Teacher
{
    /// <summary>
    /// Educational news.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptOut)]
    public class EducationalNews : INotifyPropertyChanged
    {
        /// <summary>
        /// Cached NewsDetail text; null means stale and forces a rebuild on the next read.
        /// </summary>
        private string _detail;

        #region Id
        private int _id;

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [JsonProperty(PropertyName = "id")]
        public int Id
        {
            get { return _id; }
            set
            {
                if (_id == value)
                    return;

                _id = value;
                OnPropertyChanged(ModelEventArgsCache.Id);
                OnPropertyChanged(ViewModelEventArgsCache.Id);
            }
        }
        #endregion

        #region SenderName

        private string _senderName = string.Empty;

        /// <summary>
        /// 发送人姓名
        /// </summary>
        /// <value>The name of the teacher.</value>
        [JsonProperty(PropertyName = "teacher_name")]
        public string SenderName
        {
            get { return _senderName; }
            set
            {
                if (string.Equals(_senderName, value, System.StringComparison.Ordinal))
                    return;

                _senderName = value;
                // The cache is cleared before NewsDetail is raised, so a listener that reads
                // NewsDetail during the event gets text with the new sender name.
                _detail = null;
                OnPropertyChanged(ModelEventArgsCache.NewsDetail);
                OnPropertyChanged(ModelEventArgsCache.SenderName);
                OnPropertyChanged(ViewModelEventArgsCache.NewsDetail);
                OnPropertyChanged(ViewModelEventArgsCache.SenderName);
            }
        }
        #endregion

        #region ClassName
        private string _className = string.Empty;
        /// <summary>
        /// 班级名称
        /// </summary>
        /// <value>The name of the class.</value>
        [JsonProperty(PropertyName = "class_name")]
        public string ClassName
        {
            get { return _className; }
            set
            {
                if (string.Equals(_className, value, System.StringComparison.Ordinal))
                    return;

                _className = value;
                _detail = null;
                OnPropertyChanged(ModelEventArgsCache.NewsDetail);
                OnPropertyChanged(ModelEventArgsCache.ClassName);
                OnPropertyChanged(ViewModelEventArgsCache.NewsDetail);
                OnPropertyChanged(ViewModelEventArgsCache.ClassName);
            }
        }
        #endregion

        #region ToName
        private string _toName = string.Empty;
        /// <summary>
        /// 接受人姓名
        /// </summary>
        /// <value>The to name.</value>
        [JsonProperty(PropertyName = "to_name")]
        public string ToName
        {
            get { return _toName; }
            set
            {
                // Same invalidation as SenderName; null versus the initial empty string counts as
                // a change and clears the cache.
                if (string.Equals(_toName, value, System.StringComparison.Ordinal))
                    return;

                _toName = value;
                _detail = null;
                OnPropertyChanged(ModelEventArgsCache.NewsDetail);
                OnPropertyChanged(ModelEventArgsCache.ToName);
                OnPropertyChanged(ViewModelEventArgsCache.NewsDetail);
                OnPropertyChanged(ViewModelEventArgsCache.ToName);
            }
        }
        #endregion

        #region SendTime
        private int _sendTime;
        /// <summary>
        /// 发送时间
        /// </summary>
        /// <value>The send time.</value>
        [JsonProperty(PropertyName = "send_time")]
        public int SendTime
        {
            get { return _sendTime; }
            set
            {
                if (_sendTime == value)
                    return;

                _sendTime = value;
                OnPropertyChanged(ModelEventArgsCache.SendTime);
                OnPropertyChanged(ViewModelEventArgsCache.SendTime);
            }
        }
        #endregion

        #region OPCode
        /// <summary>
        /// Selects the NewsDetail template: 2 and 3 produce request text, while 1 and any other
        /// value produce an empty string.
        /// </summary>
        private int _opCode;

        /// <summary>
        /// 操作类型
        /// </summary>
        /// <value>The op code.</value>
        [JsonProperty(PropertyName = "op_code", NullValueHandling = NullValueHandling.Ignore)]
        public int OPCode
        {
            get { return _opCode; }
            set
            {
                if (_opCode == value)
                    return;

                _opCode = value;
                _detail = null;
                OnPropertyChanged(ModelEventArgsCache.NewsDetail);
                OnPropertyChanged(ModelEventArgsCache.OPCode);
                OnPropertyChanged(ViewModelEventArgsCache.NewsDetail);
                OnPropertyChanged(ViewModelEventArgsCache.OPCode);
            }
        }
        #endregion

        #region NewsDetail
        /// <summary>
        /// Gets or sets the news details.
        /// </summary>
        /// <value>The news details.</value>
        [JsonIgnore]
        public string NewsDetail
        {
            get
            {
                // Rebuilt only after a relevant setter has cleared the cache, so repeated reads
                // return the same string instance.
                if (_detail == null)
                {
                    // Example: OPCode 2 with SenderName "A", ClassName "B" and ToName "C" gives
                    // "A请求将B班级转让给C", a request to transfer class B to C. OPCode 3 gives
                    // "A请求将B班级删除", a request to delete class B, and does not use ToName.
                    if (OPCode == 1)
                        _detail = string.Empty;
                    else if (OPCode == 2)
                        _detail = string.Format("{0}请求将{1}班级转让给{2}", SenderName, ClassName, ToName);
                    else if (OPCode == 3)
                        _detail = string.Format("{0}请求将{1}班级删除", SenderName, ClassName);
                    else
                        _detail = string.Empty;
                }

                return _detail;
            }
        }
        #endregion

        #region Notify

        /// <summary>
        /// The field: target puts NonSerialized on the event's backing delegate, so formatter-based
        /// serialization leaves subscribers out.
        /// </summary>
        [field: System.NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The delegate is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate to invoke.
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, eventArgs);
            }
        }
        #endregion
    }
}
