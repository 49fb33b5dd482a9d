/*
 * Describes one parsed tracker line. Type records which parser built it, ErrorCode carries the
 * number from an $ERR reply, and download records go in Positions, with the closing "$" line in
 * LastMessage. TrackerMessage is a struct, so each copy keeps its own fields, but all copies share
 * one Positions list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace GpsClient
{
    #region Enums
    /// <summary>
    /// Values come from Enum.Parse of the number in an $ERR reply, so a number outside 0 to 8 still
    /// parses, into an unnamed value.
    /// </summary>
    public enum ErrorCode
    {
        UnknownError = 0,
        IncorrectPassword = 1,
        IncorrectCommandParameters = 2,
        GsmSmsBasePhoneNumberOrGprsServerIPAddressNotSet = 3,
        UnableToDetectGsmSignal = 4,
        GsmFailed = 5,
        UnableToEstablishTheGprsConnection = 6,
        DownloadProcessInterrupted = 7,
        VoiceBusyTone = 8
    }

    public enum MessageType
    {
        Error,
        Message,
        Nmea,
        Ok,
        Other,
        PositionData
    }
    #endregion Enums

    [DebuggerDisplay("{RawMessage}")]
    public struct TrackerMessage
    {
        private string m_Command;
        private string m_Data;
        private ErrorCode m_ErrorCode;
        private string m_LastMessage;
        private List<PositionData> m_Positions;
        private string m_RawMessage;
        private string m_Tag;
        private MessageType m_Type;

        public string Command
        {
            get { return this.m_Command; }
            set { this.m_Command = value; }
        }

        public string Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }

        public ErrorCode ErrorCode
        {
            get { return this.m_ErrorCode; }
            set { this.m_ErrorCode = value; }
        }

        public string LastMessage
        {
            get { return this.m_LastMessage; }
            set { this.m_LastMessage = value; }
        }

        public List<PositionData> Positions
        {
            get { return m_Positions; }
            set { m_Positions = value; }
        }

        public string RawMessage
        {
            get { return m_RawMessage; }
            set { m_RawMessage = value; }
        }

        public string Tag
        {
            get { return this.m_Tag; }
            set { this.m_Tag = value; }
        }

        public MessageType Type
        {
            get { return this.m_Type; }
            set { this.m_Type = value; }
        }

        /// <summary>
        /// Only RawMessage is set here. Type therefore starts as Error, the first enum value, until
        /// a parser assigns it, and ErrorCode starts as UnknownError.
        /// </summary>
        public TrackerMessage(string message)
        {
            this = new TrackerMessage();
            this.RawMessage = message;
        }
    }
}
