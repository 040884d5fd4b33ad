using System;

namespace WeldeRex.Shared.GlobalData
{
    // The dean's messages: a new request or server message counts in the 教务 badges, then the open 教务信息 list fetches it.
    public partial class GlobalData
    {
        public event Action<string> AdminRequestAdded;
        public event Action<string> CommonMessageAdded;

        public void RaiseAdminRequestAdded(string id)
        {
            // Badges rise before the event fires, so handlers already see the new counts.
            AdminRequestBadge++;
            JiaoWuBadge++;
            AdminRequestAdded?.Invoke(id);
        }

        public void RaiseCommonMessageAdded(string id)
        {
            // A common message counts toward the same two badges as an admin request.
            AdminRequestBadge++;
            JiaoWuBadge++;
            CommonMessageAdded?.Invoke(id);
        }

        /// <summary>
        /// Sets that IM id's count to zero; the entry stays in the dictionary.
        /// </summary>
        public void RaiseUserMessageClear(string imId) => UpdateMessageBadgeCount(imId, 0);
    }
}
