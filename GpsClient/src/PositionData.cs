/*
 * Holds one comma-separated position record; every field keeps its received text except the
 * timestamp, which is parsed into a DateTime.
 */
using System;
using System.Globalization;

namespace GpsClient
{
    public struct PositionData
    {
        private string m_Altitude;
        private string m_EventID;
        private string m_Heading;
        private string m_Latitude;
        private string m_Longitude;
        private string m_Mileage;
        private string m_RawPosition;
        private DateTime m_ReceivedAt;
        private string m_Satellites;
        private string m_Speed;

        #region Properties
        public string Altitude
        {
            get { return m_Altitude; }
            set { m_Altitude = value; }
        }

        public string EventID
        {
            get { return m_EventID; }
            set { m_EventID = value; }
        }

        public string Heading
        {
            get { return m_Heading; }
            set { m_Heading = value; }
        }

        public string Latitude
        {
            get { return m_Latitude; }
            set { m_Latitude = value; }
        }

        public string Longitude
        {
            get { return m_Longitude; }
            set { m_Longitude = value; }
        }

        public string Mileage
        {
            get { return m_Mileage; }
            set { m_Mileage = value; }
        }

        public string RawPosition
        {
            get { return m_RawPosition; }
            set { m_RawPosition = value; }
        }

        public DateTime ReceivedAt
        {
            get { return m_ReceivedAt; }
            set { m_ReceivedAt = value; }
        }

        public string Satellites
        {
            get { return m_Satellites; }
            set { m_Satellites = value; }
        }

        public string Speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }
        #endregion Properties

        /// <summary>
        /// Fields are read by position: index 0 is skipped, index 1 must be a 14-digit
        /// yyyyMMddHHmmss timestamp, and indexes 2 to 8 become longitude, latitude, speed, heading,
        /// altitude, satellites and event ID. Mileage is set only when there are exactly 10 fields,
        /// so 9 or 11 fields leave it null. Fewer than 9 fields throws IndexOutOfRangeException, a
        /// bad timestamp throws FormatException, and an empty string throws ArgumentNullException
        /// just as null does.
        /// </summary>
        public PositionData(string position)
        {
            // Assigning the default value first satisfies the rule that a struct constructor must
            // assign every field, and it leaves unset fields such as Mileage null.
            this = new PositionData();

            if (string.IsNullOrEmpty(position))
            {
                throw new ArgumentNullException("position");
            }

            string[] splitted = position.Split(',');
            this.RawPosition = position;
            this.ReceivedAt = DateTime.ParseExact(splitted[1], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            this.Longitude = splitted[2];
            this.Latitude = splitted[3];
            this.Speed = splitted[4];
            this.Heading = splitted[5];
            this.Altitude = splitted[6];
            this.Satellites = splitted[7];
            this.EventID = splitted[8];
            if (splitted.Length == 10)
            {
                this.Mileage = splitted[9];
            }
        }
        #region Overriden methods
        /// <summary>
        /// Returns the whole source line, so a record prints exactly as it was received.
        /// </summary>
        public override string ToString()
        {
            return this.RawPosition;
        }
        #endregion Overriden methods
    }
}
