// Stand-in for the GPS tracker device (not the device's firmware): it opens a pseudo-terminal
// pair, whose slave path serves as the serial port, and answers the device's commands there.
// Commands: $WP+<COMMAND>[+<tag>]=<pin>[,<parameters>]; replies carry the same +<tag>.
// Start: FakeTracker [records file]; it prints the port first, then passes every line from its
// standard input to the port as it is (unsolicited device output such as $MSG:...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace FakeTracker
{
    public sealed class FakeTracker : IDisposable
    {
        #region Native methods
        private const int O_RDWR = 2, O_NOCTTY = 0x100, POLLIN = 1, EINTR = 4;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd { public int Fd; public short Events; public short Revents; }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern unsafe nint read(int fd, byte* buffer, nint count);
        [DllImport("libc", SetLastError = true)] private static extern unsafe nint write(int fd, byte* buffer, nint count);
        [DllImport("libc", SetLastError = true)] private static extern int poll(ref PollFd fds, ulong count, int timeout);
        [DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int actions, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        #endregion Native methods

        #region Private members
        private static readonly Regex CommandRegex = new Regex(@"^\$WP\+(?<command>\w+)(?:\+(?<tag>\w+))?=(?<pin>[^,]*)(?:,(?<parameters>.*))?$");
        private static readonly Regex RangeRegex = new Regex(@"^(?:(?<from>\d{14}),(?<to>\d{14})|0,0)$");

        private readonly int m_Master;
        // Held open so that the master side never sees the port closed between two clients.
        private readonly int m_Slave;
        private readonly Thread m_ReadThread;
        private readonly object m_WriteLock = new object();
        private volatile bool m_Stopped;
        #endregion Private members

        #region Public properties
        public string PortName { get; }
        #endregion Public properties

        #region Device state
        private string m_Pin = "0000";
        private string m_DeviceId = "1000000001";
        private string m_SimPin = "1234";
        private readonly List<string> m_Records;
        #endregion Device state

        public FakeTracker(IEnumerable<string> records)
        {
            m_Records = records.Where(r => r.Trim().Length > 0).ToList();
            m_Master = posix_openpt(O_RDWR | O_NOCTTY);
            if (m_Master < 0 || grantpt(m_Master) != 0 || unlockpt(m_Master) != 0)
            {
                throw new IOException("No pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            }
            PortName = Marshal.PtrToStringAnsi(ptsname(m_Master));
            m_Slave = open(PortName, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256];
            tcgetattr(m_Slave, termios);
            cfmakeraw(termios);
            tcsetattr(m_Slave, 0, termios);
            m_ReadThread = new Thread(ReadLoop) { IsBackground = true, Name = "FakeTracker" };
            m_ReadThread.Start();
        }

        /// <summary>
        /// Writes a line to the port as the device would, ended like every reply.
        /// </summary>
        public unsafe void Send(string line)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(line + Environment.NewLine);
            lock (m_WriteLock)
            {
                fixed (byte* buffer = bytes)
                {
                    for (int done = 0; done < bytes.Length && !m_Stopped;)
                    {
                        nint written = write(m_Master, buffer + done, bytes.Length - done);
                        if (written < 0 && Marshal.GetLastWin32Error() != EINTR) throw new IOException("write failed");
                        if (written > 0) done += (int)written;
                    }
                }
            }
        }

        public void Dispose()
        {
            m_Stopped = true;
            m_ReadThread.Join();
            close(m_Slave);
            close(m_Master);
        }

        #region Private methods
        private unsafe void ReadLoop()
        {
            byte[] buffer = new byte[4096];
            List<byte> line = new List<byte>();
            while (!m_Stopped)
            {
                PollFd pollFd = new PollFd { Fd = m_Master, Events = POLLIN };
                if (poll(ref pollFd, 1, 100) <= 0 || (pollFd.Revents & POLLIN) == 0) continue;
                nint count;
                fixed (byte* pointer = buffer) count = read(m_Master, pointer, buffer.Length);
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i] != '\n') { line.Add(buffer[i]); continue; }
                    string text = Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
                    line.Clear();
                    foreach (string reply in Answer(text)) Send(reply);
                }
            }
        }

        /// <summary>
        /// The replies to one command line, in the order the device sends them.
        /// </summary>
        private IEnumerable<string> Answer(string line)
        {
            Match match = CommandRegex.Match(line);
            if (!match.Success)
            {
                return new[] { "$ERR:0" };
            }
            string command = match.Groups["command"].Value;
            string name = match.Groups["tag"].Success ? command + "+" + match.Groups["tag"].Value : command;
            string parameters = match.Groups["parameters"].Value;
            if (match.Groups["pin"].Value != m_Pin)
            {
                return new[] { "$ERR:" + name + "=1" };
            }

            switch (command)
            {
                case "UNCFG":
                    string[] values = parameters.Split(',');
                    if (parameters != "?" && values.Length != 3)
                    {
                        break;
                    }
                    if (values.Length == 3)
                    {
                        m_DeviceId = values[0];
                        m_Pin = values[1];
                        m_SimPin = values[2];
                    }
                    return new[] { "$OK:" + name + "=" + m_DeviceId + "," + m_Pin + "," + m_SimPin };
                case "DLREC":
                    Match range = RangeRegex.Match(parameters);
                    if (!range.Success)
                    {
                        break;
                    }
                    List<string> records = m_Records.Where(r => !range.Groups["from"].Success || InRange(r, range.Groups["from"].Value, range.Groups["to"].Value)).ToList();
                    return new[] { "$OK:" + name + "=" + parameters }.Concat(records).Concat(new[] { "$MSG:" + name + "=" + records.Count }).ToList();
                case "CLREC":
                    m_Records.Clear();
                    return new[] { "$OK:" + name };
                default:
                    return new[] { "$OK:" + name + "=" + parameters };
            }
            return new[] { "$ERR:" + name + "=2" };
        }

        private static bool InRange(string record, string from, string to)
        {
            string[] fields = record.Split(',');
            return fields.Length > 1 && string.CompareOrdinal(fields[1], from) >= 0 && string.CompareOrdinal(fields[1], to) <= 0;
        }
        #endregion Private methods

        public static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "records.txt");
            using (FakeTracker tracker = new FakeTracker(File.ReadAllLines(file)))
            {
                Console.WriteLine(tracker.PortName);
                string input;
                while ((input = Console.ReadLine()) != null)
                {
                    tracker.Send(input);
                }
                // Without standard input it answers until it is stopped.
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
