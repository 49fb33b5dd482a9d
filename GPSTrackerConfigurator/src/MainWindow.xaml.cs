/*
 * Main window that connects to a GPS tracker on a chosen serial port, logs received messages and
 * the commands it sends, and pushes the device configuration. At startup the stored device ID and
 * PINs are restored into the text boxes, and they are saved again after a configuration is sent.
 * SendCommand fills a {0} placeholder with the saved device PIN, sends the result through the
 * GpsManager and logs it. Most controls stay disabled until UpdateUI sees an open connection, and
 * the commands window and the data-logger wizard work through this same manager.
 */
using GpsClient;
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace GPSTrackerConfigurator
{
    public partial class MainWindow : Window
    {
        #region Member Variables

        private GpsManager m_GpsManager;

        #endregion

        #region Constructors

        public MainWindow()
        {
            InitializeComponent();
            devicePinTextBox.Text = Properties.Settings.Default.DevicePin;
            deviceIDTextBox.Text = Properties.Settings.Default.DeviceID;
            simPinTextBox.Text = Properties.Settings.Default.SimPin;
            // The port list is read only here, so ports attached later don't appear while the
            // window is open.
            serialPortComboBox.ItemsSource = SerialPort.GetPortNames();
        }

        #endregion

        #region Event Handlers

        private void cw_CommandSent(object sender, CommandSentEventArgs e)
        {
            SendCommand(e.Command);
        }

        private void sendCommandButton_Click(object sender, RoutedEventArgs e)
        {
            CommandsWindow cw = new CommandsWindow();
            // Each click opens a new non-modal commands window, and the command chosen there is
            // routed back into SendCommand.
            cw.CommandSent += new CommandSentEventHandler(cw_CommandSent);
            cw.Show();
        }

        private void copyrightHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            string navigateUri = e.Uri.AbsoluteUri;
            Process.Start(new ProcessStartInfo(navigateUri));
            // Marks the event as handled after the URI has been handed to the shell to open.
            e.Handled = true;
        }

        private void connectButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                m_GpsManager = new GpsManager(serialPortComboBox.SelectedItem.ToString());
                m_GpsManager.MessageReceived += new EventHandler<MessageReceivedEventArgs>(m_GpsManager_MessageReceived);
                m_GpsManager.Open();
                // Query sent right after the port opens; SendCommand replaces {0} with the saved
                // device PIN.
                SendCommand("$WP+UNCFG={0},?");
                UpdateUI();
            }
            catch (Exception ex)
            {
                // Logs the exception and then each inner exception in turn, outermost first.
                for (Exception i = ex; i != null; i = i.InnerException)
                {
                    LogMessage(i.ToString());
                }
            }
        }

        private void disconnectButton_Click(object sender, RoutedEventArgs e)
        {
            m_GpsManager.Close();
            UpdateUI();
        }

        private void m_GpsManager_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            LogMessage(e.TrackerMessage.RawMessage);
        }

        #endregion

        #region Method Helpers

        private void LogMessage(string message)
        {
            logRichTextBox.AppendText(message + Environment.NewLine);
            logRichTextBox.ScrollToEnd();
        }

        private void UpdateUI()
        {
            bool isOpen = false;
            try
            {
                isOpen = m_GpsManager.IsOpen;
            }
            catch
            {
                isOpen = false;
                throw;
            }
            finally
            {
                connectButton.IsEnabled = !isOpen;
                disconnectButton.IsEnabled = isOpen;
                sendCommandButton.IsEnabled = isOpen;
                editGrid.IsEnabled = isOpen;
                dataLoggerGroupBox.IsEnabled = isOpen;
            }
        }

        public void SendCommand(string command)
        {
            // Example: with a saved PIN of 1234, "$WP+UNCFG={0},?" becomes "$WP+UNCFG=1234,?".
            string message = String.Format(command, Properties.Settings.Default.DevicePin);
            m_GpsManager.SendCommand(message);
            LogMessage(message);
        }

        #endregion

        #region GPS Configuration

        private void dataLoggerButton_Click(object sender, RoutedEventArgs e)
        {
            DataLoggerWizard wizard = new DataLoggerWizard(m_GpsManager);
            wizard.ShowDialog();
        }

        private void setDeviceConfiguration_Click(object sender, RoutedEventArgs e)
        {
            SetConfiguration();
        }

        private void SetConfiguration()
        {
            // If the device ID doesn't start with the digit 1, the user is told, focus goes back
            // to the ID box, and nothing is sent or saved.
            if(!deviceIDTextBox.Text.StartsWith("1"))
            {
                MessageBox.Show("Geräte-Kennung muss mit der Ziffer 1 beginnen.");
                Trace.WriteLine(deviceIDTextBox.Focus());
            }
            else
            {
                // The doubled braces survive this Format as {0}, so ID 1001, PIN 0000 and SIM 4321
                // give "$WP+UNCFG={0},1001,0000,4321". SendCommand then fills {0} with the PIN
                // saved before this call, because the new values are saved only afterwards.
                SendCommand(String.Format("$WP+UNCFG={{0}},{0}", String.Format("{0},{1},{2}", deviceIDTextBox.Text, devicePinTextBox.Text, simPinTextBox.Text)));
                Properties.Settings.Default.DeviceID = deviceIDTextBox.Text;
                Properties.Settings.Default.DevicePin = devicePinTextBox.Text;
                Properties.Settings.Default.SimPin = simPinTextBox.Text;
                Properties.Settings.Default.Save();
            }
        }

        private void dataLoggerClearButton_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Hiermit wird der interne Speicher gelöscht. Sind Sie sicher?", "Sicherheitsabfrage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The PIN is inserted here already, so SendCommand's own formatting finds no {0}
                // placeholder left.
                SendCommand(String.Format("$WP+CLREC={0}", Properties.Settings.Default.DevicePin));
            }
        }

        #endregion
    }
}
