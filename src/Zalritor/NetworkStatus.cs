/*
 * Holds one global network status and calls onStatusChange with each value assigned, even an
 * unchanged one.
 */
using System;

namespace Zalritor
{
    public class NetworkStatus
    {
        /// <summary>
        /// The empty default handler lets the setter call it when nothing has subscribed.
        /// </summary>
        public static Action<NetStatus> onStatusChange = (a) => { };
        public static NetStatus _curStatus = NetStatus.NotConnected;
        public static NetStatus curStatus{
            get
            {
                return _curStatus;
            }

            set
            {
                _curStatus = value;
                onStatusChange(_curStatus);
            }
        }
    }
}
