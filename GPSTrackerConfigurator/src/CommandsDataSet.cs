/*
 * Holds the stored commands in one table, "Commands", whose rows have a Name, a Command text and a
 * Description kept as bytes. The table overrides GetRowType and NewRowFromBuilder so that every
 * row it creates, whether through AddCommandsRow, NewRow or ReadXml, is a CommandsRow; that is
 * what makes the casts to CommandsRow here and in CommandsWindow.SelectedRow valid. CommandsWindow
 * fills the set from its XML file and writes it back after each change.
 */
using System;
using System.Data;

namespace GPSTrackerConfigurator
{
    /// <summary>
    /// The stored commands, in the shape of a typed DataSet cut to the members used.
    /// </summary>
    public partial class CommandsDataSet : DataSet
    {
        private CommandsDataTable tableCommands;

        public CommandsDataSet()
        {
            this.DataSetName = "CommandsDataSet";
            this.tableCommands = new CommandsDataTable();
            // Adding the table to Tables is what makes ReadXml and WriteXml on the set load and
            // save its rows.
            this.Tables.Add(this.tableCommands);
        }

        public CommandsDataTable Commands
        {
            get { return this.tableCommands; }
        }

        public partial class CommandsDataTable : DataTable
        {
            public CommandsDataTable()
            {
                this.TableName = "Commands";
                this.Columns.Add("Name", typeof(string));
                this.Columns.Add("Command", typeof(string));
                // Holds the bytes made by FlowDocumentExtensions.ToArray; DataSet XML writes a
                // byte[] column as base64 text.
                this.Columns.Add("Description", typeof(byte[]));
            }

            public CommandsRow AddCommandsRow(string Name, string Command, byte[] Description)
            {
                CommandsRow rowCommandsRow = ((CommandsRow)(this.NewRow()));
                // The values must follow the column order above: Name, Command, Description.
                rowCommandsRow.ItemArray = new object[] { Name, Command, Description };
                this.Rows.Add(rowCommandsRow);
                return rowCommandsRow;
            }

            protected override Type GetRowType()
            {
                return typeof(CommandsRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CommandsRow(builder);
            }
        }

        public partial class CommandsRow : DataRow
        {
            internal CommandsRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public string Name
            {
                // A row whose Name is DBNull makes this cast throw InvalidCastException instead of
                // returning null; the same holds for the other two properties.
                get { return ((string)(this["Name"])); }
                set { this["Name"] = value; }
            }

            public string Command
            {
                get { return ((string)(this["Command"])); }
                set { this["Command"] = value; }
            }

            public byte[] Description
            {
                get { return ((byte[])(this["Description"])); }
                set { this["Description"] = value; }
            }
        }
    }
}
