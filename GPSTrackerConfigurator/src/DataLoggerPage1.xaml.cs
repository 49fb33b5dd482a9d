using System;
using System.Windows;
using System.Windows.Controls;
using GpsClient;

namespace GPSTrackerConfigurator
{
    public partial class DataLoggerPage1 : Page
    {
        #region Member Variables

        private GpsManager m_GpsManager;

        #endregion

        #region Constructors

        public DataLoggerPage1(GpsManager gpsManager)
        {
            InitializeComponent();
            m_GpsManager = gpsManager;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Starts the download of all records; the reply arrives in m_GpsManager_MessageReceived.
        /// </summary>
        private void nextPageButton_Click(object sender, RoutedEventArgs e)
        {
            nextPageButton.IsEnabled = false;
            m_GpsManager.MessageReceived += m_GpsManager_MessageReceived;
            m_GpsManager.SendCommand(String.Format("$WP+DLREC={0},0,0", Properties.Settings.Default.DevicePin));
        }

        /// <summary>
        /// Raised on the UI thread, since the main window opened the manager there.
        /// </summary>
        private void m_GpsManager_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // The $MSG line that ends a download is read on its own only when the download failed.
            if (e.TrackerMessage.Command != "DLREC" || e.TrackerMessage.Type == MessageType.Message)
            {
                return;
            }

            m_GpsManager.MessageReceived -= m_GpsManager_MessageReceived;
            if (e.TrackerMessage.Type == MessageType.Error)
            {
                MessageBox.Show("Herunterladen fehlgeschlagen: " + e.TrackerMessage.ErrorCode);
                nextPageButton.IsEnabled = true;
            }
            else
            {
                NavigationService.Navigate(new DataLoggerPage2(m_GpsManager));
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            m_GpsManager.MessageReceived -= m_GpsManager_MessageReceived;
        }

        #endregion
    }
}
