/*
 * Dialog that edits an existing commands row. The simple fields bind to the row through
 * DataContext, while the rich-text description is loaded from the row's Description array and
 * written back to it by hand.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GPSTrackerConfigurator
{
    /// <summary>
    /// Interaktionslogik für EditCommandWindow.xaml
    /// </summary>
    public partial class EditCommandWindow : Window
    {
        #region Member Variables

        private CommandsDataSet.CommandsRow m_CommandsRow;

        #endregion

        #region Constructors

        public EditCommandWindow(CommandsDataSet.CommandsRow commandsRow)
        {
            InitializeComponent();
            this.DataContext = m_CommandsRow = commandsRow;
            descriptionRichTextBox.Document.FromArray(commandsRow.Description);
        }

        #endregion

        #region Event Handlers

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the description needs an explicit save on OK; closing the window any other way
            // leaves Description unchanged.
            m_CommandsRow.Description = descriptionRichTextBox.Document.ToArray();
            Close();
        }

        #endregion
    }
}
