/*
 * Downloads the two sample records from GpsManagerTests through the fake tracker, exports them to
 * KML and CSV in a new temporary folder and checks the written text. A further test checks the
 * time-based file name from Util.GetExportFilePath.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GpsClient;
using Xunit;

namespace GpsClient.Tests
{
    public class ExporterTests
    {
        [Fact]
        public void Download_IsExportedToKmlAndCsv()
        {
            string directory = Directory.CreateTempSubdirectory().FullName;
            using (TrackerConnection connection = new TrackerConnection(GpsManagerTests.Records))
            {
                TrackerMessage download = connection.Ask("$WP+DLREC=0000,0,0");
                string kml = Path.Combine(directory, "export.kml");
                string csv = Path.Combine(directory, "export.csv");
                Exporter.Export2Kml(download, kml);
                Exporter.Export2Csv(download, csv);

                XNamespace ns = "http://www.opengis.net/kml/2.2";
                XElement[] placemarks = XDocument.Load(kml).Descendants(ns + "Placemark").ToArray();
                Assert.Equal(2, placemarks.Length);
                // The coordinates are longitude,latitude,altitude, taken from fields 2, 3 and 6 of
                // the first record: 13.404954, 52.520008 and 34.
                Assert.Equal("13.404954,52.520008,34", placemarks[0].Descendants(ns + "coordinates").Single().Value);
                // The second record's time field 20240101123100 becomes 2024-01-01T12:31:00.
                Assert.Equal("2024-01-01T12:31:00", placemarks[1].Descendants(ns + "when").Single().Value);

                string[] rows = File.ReadAllLines(csv);
                // One header row plus one row per record.
                Assert.Equal(3, rows.Length);
                Assert.StartsWith("Time,Latitude,Longitude", rows[0]);
                // The first record has nine fields and so no mileage, which leaves the last column
                // empty after the final comma.
                Assert.Equal("2024-01-01 12:30:00,52.520008,13.404954,0,0,34,7,2,", rows[1]);
                // The second record's tenth field, 120, is its mileage.
                Assert.EndsWith(",120", rows[2]);
            }
            Directory.Delete(directory, true);
        }

        [Fact]
        public void GetExportFilePath_NamesTheFileAfterTheTime()
        {
            FileInfo file = Util.GetExportFilePath(Path.GetTempPath(), "kml");
            // DirectoryName has no trailing separator while GetTempPath ends with one, so the
            // separator is appended before the paths are compared.
            Assert.Equal(Path.GetFullPath(Path.GetTempPath()), file.DirectoryName + Path.DirectorySeparatorChar);
            // Fourteen digits, for yyyyMMddHHmmss.
            Assert.Matches(@"^\d{14}\.kml$", file.Name);
        }
    }
}
