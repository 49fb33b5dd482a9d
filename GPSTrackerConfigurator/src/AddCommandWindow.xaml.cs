/*
 * Dialog that adds a new row to the shared commands table from its name, command and description
 * fields and then closes; the data set also serves as the binding context for the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GPSTrackerConfigurator
{
    public partial class AddCommandWindow : Window
    {
        #region Member Variables

        private CommandsDataSet m_CommandsDataSet;

        #endregion
        
        #region Constructors

        public AddCommandWindow(CommandsDataSet commandsDataSet)
        {
            InitializeComponent();
            this.DataContext = m_CommandsDataSet = commandsDataSet;
        }

        #endregion

        #region Event Handlers

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // The rich-text description is stored as the array from ToArray, which
            // EditCommandWindow later turns back into a document with FromArray.
            m_CommandsDataSet.Commands.AddCommandsRow(nameTextBox.Text, commandTextBox.Text, descriptionRichTextBox.Document.ToArray());
            Close();
        }

        #endregion
    }
}
