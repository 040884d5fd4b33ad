/*
 * Shared, observable app state. The badge counts and the current user's name and head image raise
 * PropertyChanged through Set only when the value actually changes, so bound views refresh.
 * Per-user message badge counts live in a private dictionary keyed by user id, and UserUpdated
 * passes a class id with its student ids to any subscriber.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WeldeRex.Shared.GlobalData
{
    // The shelf's badges and the values its pages share.
    public partial class GlobalData : INotifyPropertyChanged
    {
        private int _adminRequestBadge, _jiaoWuBadge;
        private string _currentHeadImage, _currentUserName;
        private readonly Dictionary<string, int> _messageBadges = new Dictionary<string, int>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action<int, IEnumerable<string>> UserUpdated;

        public int AdminRequestBadge { get => _adminRequestBadge; set => Set(ref _adminRequestBadge, value); }
        public int JiaoWuBadge { get => _jiaoWuBadge; set => Set(ref _jiaoWuBadge, value); }
        public string CurrentHeadImage { get => _currentHeadImage; set => Set(ref _currentHeadImage, value); }
        public string CurrentUserName { get => _currentUserName; set => Set(ref _currentUserName, value); }

        /// <summary>
        /// Copies AdminRequestBadge into JiaoWuBadge; for example, 3 and 5 become 3 and 3.
        /// </summary>
        public void UpdateJiaoWuBadge() => JiaoWuBadge = AdminRequestBadge;

        public void RaiseUserUpdated(int classId, IEnumerable<string> studentIds) => UserUpdated?.Invoke(classId, studentIds);

        /// <summary>
        /// The indexer adds a new user or overwrites an existing count, and raises no event.
        /// </summary>
        public void UpdateMessageBadgeCount(string userId, int count = 0) => _messageBadges[userId] = count;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
