/*
 * Wizard page that lets the user pick an export folder, writes the tracker's last received message
 * there as a KML or CSV file, and then moves on to the finish page. The wizard passes in the
 * GpsManager. The parameterless constructor leaves it unset.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using GpsClient;
using System.IO;
using System.Windows;
using System.Windows.Forms;

namespace GPSTrackerConfigurator
{
    public partial class DataLoggerPage2 : Page
    {
        #region Member Variables

        private GpsManager GpsManager { get; set; }
        #endregion

        #region Constructors

        public DataLoggerPage2()
        {
            InitializeComponent();
        }
        public DataLoggerPage2(GpsManager gpsManager)
            : this()
        {
            GpsManager = gpsManager;
        }
        #endregion

        #region Event Handlers

        private void browseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            FolderBrowserDialogEx dialog = new FolderBrowserDialogEx();
            dialog.Description = "Bitte Verzeichnis für den Export auswählen";
            dialog.ShowEditBox = true;
            dialog.ShowFullPathInEditBox = true;
            var result = dialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The path reaches the text box only when the user confirms with OK, and that text
                // is what NextPageCommand_CanExecute checks.
                exportTextBox.Text = dialog.SelectedPath;
            }            
        }

        private void nextPageButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If neither radio button is checked, nothing is exported, but navigation to the
                // finish page still happens.
                if (kmlRadioButton.IsChecked == true)
                {
                    Exporter.Export2Kml(GpsManager.LastTrackerMessage, Util.GetExportFilePath(exportTextBox.Text, "kml").FullName);
                }
                else if (csvRadioButton.IsChecked == true)
                {
                    Exporter.Export2Csv(GpsManager.LastTrackerMessage, Util.GetExportFilePath(exportTextBox.Text, "csv").FullName);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            NavigationService.Navigate(new DataLoggerFinishPage());
        }

        private void NextPageCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The next-page command stays disabled until the text box holds the path of an
            // existing directory, so the user can't advance with an empty or invalid folder.
            e.CanExecute = System.IO.Directory.Exists(exportTextBox.Text);
        }
        #endregion
    }
}
