using System.Windows;

namespace GPSTrackerConfigurator
{
    public partial class App : Application
    {
    }
}
