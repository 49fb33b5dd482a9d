/*
 * Last wizard page; its only action closes the window that directly hosts it.
 */
using System.Windows.Controls;

namespace GPSTrackerConfigurator
{
    public partial class DataLoggerFinishPage : Page
    {
        public DataLoggerFinishPage ()
        {
            InitializeComponent();
        }

        private void finishButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Parent as System.Windows.Window).Close();
        }
    }
}
