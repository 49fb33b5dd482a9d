/*
 * Reads text lines from a serial port at 115200 baud, 8 data bits, no parity and one stop bit,
 * turns each line into a TrackerMessage and raises MessageReceived with it. Open must be called
 * first: it opens the port, drops pending input and starts a BackgroundWorker whose DoWork reads
 * and parses one line. RunWorkerCompleted stores that result in LastTrackerMessage, raises the
 * event and starts the worker again. Reading therefore goes on one line per run for as long as
 * each run yields a result. The port object doubles as the lock held during each read and parse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;

namespace GpsClient {
    public class GpsManager {

        #region Private members


        private SerialPort m_SerialPort;

        /// <summary>
        /// Each start performs a single read; the loop comes from restarting it in its completion
        /// handler, not from a loop inside DoWork.
        /// </summary>
        private BackgroundWorker m_backgroundWorker = new BackgroundWorker();

        #endregion Private members

        #region Constructors
        public GpsManager(string portName) {
            m_SerialPort = new SerialPort(portName, 115200, Parity.None, 8, StopBits.One);
            m_SerialPort.DtrEnable = true;
            // ReadLine returns only once this sequence arrives, so the device must end lines with
            // "\r\n" on Windows or "\n" elsewhere.
            m_SerialPort.NewLine = Environment.NewLine;

            m_backgroundWorker.WorkerReportsProgress = true;
            m_backgroundWorker.WorkerSupportsCancellation = true;
            m_backgroundWorker.DoWork += new DoWorkEventHandler(m_backgroundWorker_DoWork);
            m_backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_backgroundWorker_RunWorkerCompleted);

        }

        #endregion Constructors

        #region Events
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;
        #endregion Events

        #region Event handlers
        /// <summary>
        /// Raises MessageReceived on whichever thread runs RunWorkerCompleted; the null check skips
        /// raising when nobody has subscribed.
        /// </summary>
        protected virtual void OnMessageReceived(MessageReceivedEventArgs e) {
            if (MessageReceived != null) {
                MessageReceived(this, e);
            }
        }
        #endregion Event Handlers

        #region Public properties
        public TrackerMessage LastTrackerMessage { get; set; }

        public bool IsOpen {
            get {
                return m_SerialPort != null ? m_SerialPort.IsOpen : false;
            }
        }

        #endregion Public properties

        #region Background worker
        /// <summary>
        /// Runs on a worker thread. If ReadLine itself throws, message stays null and no result is
        /// set, so RunWorkerCompleted does not start another read and reading stops.
        /// </summary>
        private void m_backgroundWorker_DoWork(object sender, DoWorkEventArgs e) {

            if (m_backgroundWorker.CancellationPending) {
                e.Cancel = true;
                return;
            }

            string message = null;
            // The lock covers both the read and the parse because ProcessMessage may keep reading
            // follow-up lines for a download.
            lock (m_SerialPort) {
                try {
                    message = m_SerialPort.ReadLine();
                    e.Result = ProcessMessage(message);
                } catch (Exception ee) {
                    Trace.WriteLine("Exception: " + ee.ToString());
                    if (message != null) {
                        // A line that fails to parse is handed on as raw text, so the worker restarts.
                        TrackerMessage trackerMessage = new TrackerMessage(message);
                        trackerMessage.Type = MessageType.Other;
                        e.Result = trackerMessage;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the context that called RunWorkerAsync. Cancellation, an error escaping DoWork
        /// or a null result each end the read loop, since only a non-null result leads to
        /// RunWorkerAsync again. Restarting here works because the worker is no longer busy by the
        /// time this handler runs.
        /// </summary>
        private void m_backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Cancelled) {
                Trace.WriteLine("Canceled!");
                return;
            }

            if (e.Error != null) {
                Trace.WriteLine("Error: " + e.Error.ToString());
                return;
            }

            if (e.Result != null) {
                this.LastTrackerMessage = (TrackerMessage)e.Result;
                OnMessageReceived(new MessageReceivedEventArgs(this.LastTrackerMessage));
                m_backgroundWorker.RunWorkerAsync();
            }
        }

        #endregion Background worker

        #region Private methods

        /// <summary>
        /// Chooses a parser by the line's prefix; the regex below only feeds the trace output. For
        /// "$OK:DLREC=1,2", ParseOk gives Command "DLREC" and Data "1,2". That data matches two
        /// single digits separated by a comma, as two 14-digit numbers would, so
        /// ProcessPositionData then reads the record lines that follow.
        /// </summary>
        private TrackerMessage ProcessMessage(string message) {
            TrackerMessage trackerMessage;

            string sRegex = @"
                                        (?<type>\$\w+):             # Message Type
                                        (?:
                                        	(?<errorcode>\d+)       # Error Code
                                        |
                                        	(?<command>\w+)         # Command
                                        	(?:\+(?<tag>\w+))?      # Optional Tag
                                        	(?:=(?<parameters>.*))? # Parameter(s)
                                        )";

            Regex oRegex = new Regex(sRegex, RegexOptions.IgnorePatternWhitespace);
            Match oMatch = oRegex.Match(message);

            Trace.WriteLine("Type: " + oMatch.Groups["type"].Value);
            Trace.WriteLine("Command: " + oMatch.Groups["command"].Value);
            Trace.WriteLine("Tag: " + oMatch.Groups["tag"].Value);
            Trace.WriteLine("ErrorCode: " + oMatch.Groups["errorcode"].Value);
            Trace.WriteLine("Parameters: " + oMatch.Groups["parameters"].Value);

            if (message.StartsWith("$ERR")) {
                trackerMessage = ParseError(message);
            } else if (message.StartsWith("$MSG")) {
                trackerMessage = ParseMessage(message);
            } else if (message.StartsWith("$OK")) {
                trackerMessage = ParseOk(message);
                if (trackerMessage.Command == "DLREC" && System.Text.RegularExpressions.Regex.IsMatch(trackerMessage.Data, "^(\\d{14},\\d{14}|\\d,\\d)$")) {
                    trackerMessage = ProcessPositionData(trackerMessage);
                }
            } else {
                trackerMessage = new TrackerMessage(message);
                trackerMessage.Type = MessageType.Other;
            }

            return trackerMessage;
        }

        /// <summary>
        /// For "$ERR:5" the first alternative matches, leaving Command empty and ErrorCode 5.
        /// "$ERR:ABC=2" fails that alternative and gives Command "ABC" and ErrorCode 2. An empty
        /// error code group, as in "$ERR:ABC", makes Enum.Parse throw, and DoWork then passes the
        /// line on as MessageType.Other.
        /// </summary>
        private static TrackerMessage ParseError(string message) {
            TrackerMessage trackerMessage = new TrackerMessage(message);
            string sRegex = @"
                                        (?<type>\$ERR{1}):          # Message Type
                                        (?:
                                        	(?<errorcode>\d+)       # Error Code
                                        |
                                        	(?<command>\w+)         # Command
                                        	(?:\+(?<tag>\w+))?      # Optional Tag
                                        	(?:=(?<errorcode>\d+))? # Error Code
                                        )";

            Regex oRegex = new Regex(sRegex, RegexOptions.IgnorePatternWhitespace);
            Match oMatch = oRegex.Match(trackerMessage.RawMessage);

            trackerMessage.Type = MessageType.Error;
            trackerMessage.Command = oMatch.Groups["command"].Value;
            trackerMessage.Tag = oMatch.Groups["tag"].Value;
            trackerMessage.ErrorCode = (ErrorCode)Enum.Parse(typeof(ErrorCode), oMatch.Groups["errorcode"].Value);

            return trackerMessage;
        }

        /// <summary>
        /// Groups that did not match return empty strings, so a line without "+tag" or
        /// "=parameters" gets an empty Tag or Data rather than null.
        /// </summary>
        private static TrackerMessage ParseMessage(string message) {
            TrackerMessage trackerMessage = new TrackerMessage(message);
            string sRegex = @"
                                        (?<type>\$MSG{1}):      # Message Type
                                        (?<command>\w+)         # Command
                                        (?:\+(?<tag>\w+))?      # Optional Tag
                                        (?:=(?<parameters>.*))? # Parameter(s)";

            Regex oRegex = new Regex(sRegex, RegexOptions.IgnorePatternWhitespace);
            Match oMatch = oRegex.Match(trackerMessage.RawMessage);

            trackerMessage.Type = MessageType.Message;
            trackerMessage.Command = oMatch.Groups["command"].Value;
            trackerMessage.Tag = oMatch.Groups["tag"].Value;
            trackerMessage.Data = oMatch.Groups["parameters"].Value;
            return trackerMessage;
        }

        /// <summary>
        /// Has the same shape as ParseMessage but is typed Ok; ProcessMessage tests its Data to
        /// detect a position download.
        /// </summary>
        private static TrackerMessage ParseOk(string message) {
            TrackerMessage trackerMessage = new TrackerMessage(message);
            string sRegex = @"
                                        (?<type>\$OK{1}):       # Message Type
                                        (?<command>\w+)         # Command
                                        (?:\+(?<tag>\w+))?      # Optional Tag
                                        (?:=(?<parameters>.*))? # Parameter(s)";

            Regex oRegex = new Regex(sRegex, RegexOptions.IgnorePatternWhitespace);
            Match oMatch = oRegex.Match(trackerMessage.RawMessage);

            trackerMessage.Type = MessageType.Ok;
            trackerMessage.Command = oMatch.Groups["command"].Value;
            trackerMessage.Tag = oMatch.Groups["tag"].Value;
            trackerMessage.Data = oMatch.Groups["parameters"].Value;

            return trackerMessage;
        }

        /// <summary>
        /// Runs inside the DoWork lock and reads straight from the port. Each line not starting
        /// with "$" becomes a PositionData, and the first "$" line ends the list and is kept in
        /// LastMessage without being raised as its own message. A malformed record throws, and
        /// DoWork then returns the original $OK line as MessageType.Other, dropping the records
        /// read so far.
        /// </summary>
        private TrackerMessage ProcessPositionData(TrackerMessage trackerMessage) {
            List<PositionData> positions = new List<PositionData>();
            string message = string.Empty;

            while (true) {
                message = this.m_SerialPort.ReadLine();

                if (!message.StartsWith("$")) {
                    positions.Add(new PositionData(message));
                } else {
                    trackerMessage.LastMessage = message;
                    break;
                }
            }
            trackerMessage.Positions = positions;
            return trackerMessage;
        }
        #endregion Private methods

        #region Public Methods
        public void Close() {
            m_SerialPort.Close();
        }

        /// <summary>
        /// Calling this again on an open port throws InvalidOperationException from
        /// SerialPort.Open. After the 25 ms pause, anything already received is discarded, so the
        /// first ReadLine waits for data arriving after that point.
        /// </summary>
        public void Open() {
            m_SerialPort.Open();
            Thread.Sleep(25);
            m_SerialPort.DiscardInBuffer();
            m_backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// WriteLine appends the port's NewLine. This write does not take the read lock, so
        /// commands can be sent while the worker waits in ReadLine.
        /// </summary>
        public void SendCommand(string command) {
            m_SerialPort.WriteLine(command);
        }
        #endregion Public Methods
    }

}
