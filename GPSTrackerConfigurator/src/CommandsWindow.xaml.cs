/*
 * Lists the stored commands, lets the user add and edit them in dialogs, and raises CommandSent
 * with the selected command's text. The set is read from the XML file once, in the constructor,
 * and bound to the list through the table's DefaultView. After each add or edit dialog closes, the
 * whole set is written back, whatever the dialog did. The selected row's rich-text description is
 * rebuilt when the selection changes and after an edit.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GPSTrackerConfigurator
{
    public partial class CommandsWindow : Window
    {
        #region Member Variables

        // The stored commands live in the user's application data folder.
        private static readonly string m_FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GPSTrackerConfigurator", "Commands.xml");

        private CommandsDataSet m_CommandsDataSet = new CommandsDataSet();

        #endregion

        #region Constructors

        public CommandsWindow()
        {
            InitializeComponent();
            if (File.Exists(m_FileName))
            {
                // Read only when the file exists; on first start the list is empty, and
                // SaveCommands creates the folder later.
                m_CommandsDataSet.ReadXml(m_FileName);
            }
            // Binding to DefaultView makes each list item a DataRowView, which SelectedRow
            // unwraps; rows that AddCommandWindow adds to the table show up without rebinding.
            commandsListBox.ItemsSource = m_CommandsDataSet.Commands.DefaultView;
        }

        #endregion

        #region Events

        public event CommandSentEventHandler CommandSent;

        protected virtual void OnCommandSent(CommandSentEventArgs e)
        {
            if (CommandSent != null)
            {
                CommandSent(this, e);
            }
        }

        #endregion

        #region Event Handlers

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            AddCommandWindow window = new AddCommandWindow(m_CommandsDataSet);
            window.Owner = this;
            window.ShowDialog();
            // Saved after every dialog, whatever its result.
            SaveCommands();
        }

        private void editButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedRow != null)
            {
                EditCommandWindow window = new EditCommandWindow(SelectedRow);
                window.Owner = this;
                window.ShowDialog();
                SaveCommands();
                // The edit may have changed the selected row's description, and no
                // SelectionChanged fires for that, so the description is reloaded here.
                ShowDescription();
            }
        }

        private void sendButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedRow != null)
            {
                // Listeners get the Command text, not the Name.
                OnCommandSent(new CommandSentEventArgs(SelectedRow.Command));
            }
        }

        private void commandsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowDescription();
        }

        #endregion

        #region Method Helpers

        private CommandsDataSet.CommandsRow SelectedRow
        {
            get
            {
                DataRowView view = commandsListBox.SelectedItem as DataRowView;
                // The cast holds because the table creates only CommandsRow rows.
                return view != null ? (CommandsDataSet.CommandsRow)view.Row : null;
            }
        }

        private void ShowDescription()
        {
            // A fresh document first, so that no selection shows an empty box and loaded bytes
            // never mix with the previous description.
            descriptionRichTextBox.Document = new FlowDocument();
            if (SelectedRow != null)
            {
                descriptionRichTextBox.Document.FromArray(SelectedRow.Description);
            }
        }

        private void SaveCommands()
        {
            // CreateDirectory does nothing when the folder already exists, so the first save and
            // every later one take the same path.
            Directory.CreateDirectory(Path.GetDirectoryName(m_FileName));
            m_CommandsDataSet.WriteXml(m_FileName);
        }

        #endregion
    }
}
