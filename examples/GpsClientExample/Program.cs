/*
 * Opens the port named in the first argument, then sends each further argument in turn and waits
 * up to five seconds for any message before sending the next one. Every message received is
 * printed by the MessageReceived handler. A message that carries positions is also exported as KML
 * and CSV files into the current folder.
 */
using System;
using System.IO;
using System.Threading;
using GpsClient;

namespace GpsClientExample
{
    /// <summary>
    /// GpsClientExample &lt;port&gt; &lt;command&gt;...: sends each command after the previous
    /// reply has arrived, prints every message received and exports each download as KML and CSV
    /// into the current folder.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Auto-reset: each Set releases one WaitOne. Any message, including an unsolicited
            // one, counts as the reply, and a Set that comes before the wait leaves the event
            // signalled for it.
            AutoResetEvent replied = new AutoResetEvent(false);
            GpsManager gpsManager = new GpsManager(args[0]);
            gpsManager.MessageReceived += (sender, e) =>
            {
                Print(e.TrackerMessage);
                replied.Set();
            };
            gpsManager.Open();

            for (int i = 1; i < args.Length; i++)
            {
                Console.WriteLine("> " + args[i]);
                gpsManager.SendCommand(args[i]);
                // After five seconds without a message, the loop moves on to the next command.
                if (!replied.WaitOne(TimeSpan.FromSeconds(5)))
                {
                    Console.WriteLine("No reply.");
                }
            }

            gpsManager.Close();
        }

        private static void Print(TrackerMessage message)
        {
            // For example, Command "UNCFG" with Tag "T1" prints as "UNCFG+T1"; without a tag it
            // prints as "UNCFG".
            string command = string.IsNullOrEmpty(message.Tag) ? message.Command : message.Command + "+" + message.Tag;
            switch (message.Type)
            {
                case MessageType.Error:
                    Console.WriteLine("Error: {0} {1}", command, message.ErrorCode);
                    return;
                case MessageType.Other:
                    Console.WriteLine("Other: " + message.RawMessage);
                    return;
            }
            // Only Ok and Message types get here, since Error and Other return above.
            Console.WriteLine("{0}: {1} {2}", message.Type, command, message.Data);
            // Only messages with a Positions list go on to be printed as positions and exported.
            if (message.Positions == null)
            {
                return;
            }
            foreach (PositionData position in message.Positions)
            {
                // A record without mileage has Mileage null, which is printed as "-".
                Console.WriteLine("  {0:yyyy-MM-dd HH:mm:ss} lon {1} lat {2} speed {3} heading {4} alt {5} sats {6} event {7} mileage {8}",
                    position.ReceivedAt, position.Longitude, position.Latitude, position.Speed, position.Heading,
                    position.Altitude, position.Satellites, position.EventID, position.Mileage ?? "-");
            }
            Console.WriteLine("  " + message.LastMessage);

            // Both names come from the clock at one-second precision, so two downloads within the
            // same second share the same names.
            string kml = Util.GetExportFilePath(Directory.GetCurrentDirectory(), "kml").FullName;
            string csv = Util.GetExportFilePath(Directory.GetCurrentDirectory(), "csv").FullName;
            Exporter.Export2Kml(message, kml);
            Exporter.Export2Csv(message, csv);
            Console.WriteLine("Exported: {0} {1}", kml, csv);
        }
    }
}
