using System;

namespace GPSTrackerConfigurator
{
    public delegate void CommandSentEventHandler(object sender, CommandSentEventArgs e);

    /// <summary>
    /// Carries the command chosen in the commands window to CommandSent listeners.
    /// </summary>
    public class CommandSentEventArgs
        : EventArgs
    {
        private string m_Command;

        public CommandSentEventArgs(string command)
        {
            this.Command = command;
        }

        public string Command
        {
            get { return this.m_Command; }
            private set { this.m_Command = value; }
        }
    }
}
