using System;
using System.Collections.Concurrent;
using GpsClient;

namespace GpsClient.Tests
{
    /// <summary>
    /// A GpsManager opened on the tracker stand-in, collecting every message it receives.
    /// </summary>
    public sealed class TrackerConnection : IDisposable
    {
        private readonly BlockingCollection<TrackerMessage> m_Messages = new BlockingCollection<TrackerMessage>();

        public TrackerConnection(params string[] records)
        {
            Tracker = new FakeTracker.FakeTracker(records);
            GpsManager = new GpsManager(Tracker.PortName);
            GpsManager.MessageReceived += (sender, e) => m_Messages.Add(e.TrackerMessage);
            GpsManager.Open();
        }

        public FakeTracker.FakeTracker Tracker { get; }

        public GpsManager GpsManager { get; }

        /// <summary>
        /// Sends the command and waits for the next message, so that a broken job fails instead
        /// of hanging.
        /// </summary>
        public TrackerMessage Ask(string command)
        {
            GpsManager.SendCommand(command);
            return Next();
        }

        public TrackerMessage Next()
        {
            if (!m_Messages.TryTake(out TrackerMessage message, TimeSpan.FromSeconds(5)))
            {
                throw new TimeoutException("No message from the tracker.");
            }
            return message;
        }

        public void Dispose()
        {
            if (GpsManager.IsOpen)
            {
                GpsManager.Close();
            }
            Tracker.Dispose();
        }
    }
}
