/*
 * Main window code-behind: it keeps the region manager it is given and turns button clicks into
 * navigation of the main content region.
 */
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;

namespace Zenrozo.EWS.Client.Shell
{
    public partial class MainWindow : Window
    {
        private readonly IRegionManager _regionManager;

        public MainWindow(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            InitializeComponent();
        }

        /// <summary>Each button names a view the module registers for navigation.</summary>
        private void Navigate_Click(object sender, RoutedEventArgs e)
        {
            // The button's Content must be a string view name, or the cast throws.
            if (e.OriginalSource is Button button)
                _regionManager.RequestNavigate("MainContentRegion", (string)button.Content);
        }
    }
}
