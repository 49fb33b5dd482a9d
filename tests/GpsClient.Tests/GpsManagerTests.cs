/*
 * Checks how GpsManager parses the fake tracker's replies and unsolicited lines into
 * TrackerMessage values, through TrackerConnection's Ask and Next. The tests cover the type,
 * command, tag and data of each message, downloads gathered into positions with their closing
 * line, closing the port, and how PositionData handles bad records.
 */
using System;
using GpsClient;
using Xunit;

namespace GpsClient.Tests
{
    public class GpsManagerTests
    {
        /// <summary>
        /// Each record is id, time as yyyyMMddHHmmss, longitude, latitude, speed, heading,
        /// altitude, satellites and event id; the second record has a tenth field, mileage 120.
        /// </summary>
        public static readonly string[] Records =
        {
            "1000000001,20240101123000,13.404954,52.520008,0,0,34,7,2",
            "1000000001,20240101123100,13.405120,52.520311,23,45,35,8,2,120",
        };

        [Fact]
        public void Replies_AreParsedIntoOkAndErrorMessages()
        {
            using (TrackerConnection connection = new TrackerConnection())
            {
                // The fake tracker answers "?" with its device id, PIN and SIM PIN, and echoes the
                // tag T1.
                TrackerMessage ok = connection.Ask("$WP+UNCFG+T1=0000,?");
                Assert.Equal(MessageType.Ok, ok.Type);
                Assert.Equal("UNCFG", ok.Command);
                Assert.Equal("T1", ok.Tag);
                Assert.Equal("1000000001,0000,1234", ok.Data);
                Assert.Equal(ok.RawMessage, connection.GpsManager.LastTrackerMessage.RawMessage);

                // The PIN 9999 does not match, so the tracker replies "$ERR:UNCFG=1", which parses
                // to IncorrectPassword.
                TrackerMessage wrongPin = connection.Ask("$WP+UNCFG=9999,?");
                Assert.Equal(MessageType.Error, wrongPin.Type);
                Assert.Equal("UNCFG", wrongPin.Command);
                Assert.Equal(ErrorCode.IncorrectPassword, wrongPin.ErrorCode);

                // A line that does not match the command form gets "$ERR:0", which parses to
                // UnknownError.
                TrackerMessage unknown = connection.Ask("not a command");
                Assert.Equal(MessageType.Error, unknown.Type);
                Assert.Equal(ErrorCode.UnknownError, unknown.ErrorCode);

                // A line that fails to parse is handed on as it is, and reading goes on.
                connection.Tracker.Send("$ERR:UNCFG");
                Assert.Equal("$ERR:UNCFG", connection.Next().RawMessage);
                // The next command still gets its own reply, so the bad line did not stop reading.
                Assert.Equal("CLREC", connection.Ask("$WP+CLREC=0000").Command);
            }
        }

        [Fact]
        public void UnsolicitedLines_AreMessagesOrOther()
        {
            using (TrackerConnection connection = new TrackerConnection())
            {
                // Data is everything after "=", here "3,1".
                connection.Tracker.Send("$MSG:ALARM+A=3,1");
                TrackerMessage message = connection.Next();
                Assert.Equal(MessageType.Message, message.Type);
                Assert.Equal("ALARM", message.Command);
                Assert.Equal("A", message.Tag);
                Assert.Equal("3,1", message.Data);

                // A line without the $TYPE:COMMAND form becomes Other, keeps its raw text and has
                // no Command.
                connection.Tracker.Send("GPRMC,123000");
                TrackerMessage other = connection.Next();
                Assert.Equal(MessageType.Other, other.Type);
                Assert.Equal("GPRMC,123000", other.RawMessage);
                Assert.Null(other.Command);
            }
        }

        [Fact]
        public void Download_GivesPositionsAndClosingLine()
        {
            using (TrackerConnection connection = new TrackerConnection(Records))
            {
                // The range "0,0" makes the tracker send "$OK", both records and "$MSG:DLREC=2";
                // all of them come back as one message whose LastMessage is the closing line.
                TrackerMessage download = connection.Ask("$WP+DLREC=0000,0,0");
                Assert.Equal(MessageType.Ok, download.Type);
                Assert.Equal("DLREC", download.Command);
                Assert.Equal("$MSG:DLREC=2", download.LastMessage);
                Assert.Equal(2, download.Positions.Count);

                PositionData first = download.Positions[0];
                // The time field 20240101123000 becomes 12:30:00 on 1 January 2024.
                Assert.Equal(new DateTime(2024, 1, 1, 12, 30, 0), first.ReceivedAt);
                Assert.Equal("13.404954", first.Longitude);
                Assert.Equal("52.520008", first.Latitude);
                Assert.Equal("34", first.Altitude);
                Assert.Equal("7", first.Satellites);
                Assert.Equal("2", first.EventID);
                // A nine-field record has no mileage.
                Assert.Null(first.Mileage);
                Assert.Equal("120", download.Positions[1].Mileage);
                // ToString gives back the record line unchanged.
                Assert.Equal(Records[1], download.Positions[1].ToString());

                // The next reply is read as a message of its own again.
                Assert.Equal("CLREC", connection.Ask("$WP+CLREC=0000").Command);
            }
        }

        [Fact]
        public void Close_ClosesThePort()
        {
            using (TrackerConnection connection = new TrackerConnection())
            {
                // The manager is already open when the connection is made.
                Assert.True(connection.GpsManager.IsOpen);
                connection.GpsManager.Close();
                Assert.False(connection.GpsManager.IsOpen);
            }
        }

        [Fact]
        public void PositionData_RejectsMalformedRecords()
        {
            // An empty record throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new PositionData(""));
            // A 12-digit time, where 14 digits are expected, throws FormatException.
            Assert.Throws<FormatException>(() => new PositionData("1,202401011230,13.4,52.5,0,0,34,7,2"));
            // Eight fields, one fewer than the nine that parse in the first record, throw
            // IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => new PositionData("1,20240101123000,13.4,52.5,0,0,34,7"));
        }
    }
}
