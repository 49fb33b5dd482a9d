using System.Windows.Navigation;
using GpsClient;

namespace GPSTrackerConfigurator
{
    /// <summary>
    /// The data logger export wizard; its pages share the main window's GpsManager.
    /// </summary>
    public class DataLoggerWizard : NavigationWindow
    {
        public DataLoggerWizard(GpsManager gpsManager)
        {
            Title = "Datenlogger";
            Width = 450;
            Height = 300;
            ShowsNavigationUI = false;
            Navigate(new DataLoggerPage1(gpsManager));
        }
    }
}
