using System.Globalization;
using System.IO;
using System.Xml;

namespace GpsClient
{
    /// <summary>
    /// Writes the positions of a download to a file; the values stay the text the device sent.
    /// </summary>
    public static class Exporter
    {
        private const string KmlNamespace = "http://www.opengis.net/kml/2.2";

        /// <summary>
        /// A KML 2.2 document with one Placemark per position: its time and its point as
        /// longitude,latitude,altitude.
        /// </summary>
        public static void Export2Kml(TrackerMessage trackerMessage, string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartElement("kml", KmlNamespace);
                writer.WriteStartElement("Document");
                foreach (PositionData position in trackerMessage.Positions)
                {
                    writer.WriteStartElement("Placemark");
                    writer.WriteStartElement("TimeStamp");
                    writer.WriteElementString("when", position.ReceivedAt.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                    writer.WriteStartElement("Point");
                    writer.WriteElementString("coordinates", string.Join(",", position.Longitude, position.Latitude, position.Altitude));
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// A header row, then one row per position; the mileage stays empty where the record has
        /// none.
        /// </summary>
        public static void Export2Csv(TrackerMessage trackerMessage, string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                writer.WriteLine("Time,Latitude,Longitude,Speed,Heading,Altitude,Satellites,EventID,Mileage");
                foreach (PositionData position in trackerMessage.Positions)
                {
                    writer.WriteLine(string.Join(",", position.ReceivedAt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                        position.Latitude, position.Longitude, position.Speed, position.Heading, position.Altitude,
                        position.Satellites, position.EventID, position.Mileage));
                }
            }
        }
    }
}
