/*
 * Carries one TrackerMessage to MessageReceived handlers; the setter is private, and because the
 * message is a struct, the getter returns a copy.
 */
using System;

namespace GpsClient
{
    public class MessageReceivedEventArgs
        : EventArgs
    {
        private TrackerMessage m_TrackerMessage;

        public MessageReceivedEventArgs(TrackerMessage trackerMessage)
        {
            this.TrackerMessage = trackerMessage;
        }

        public TrackerMessage TrackerMessage
        {
            get { return this.m_TrackerMessage; }
            private set { this.m_TrackerMessage = value; }
        }
    }
}
