using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// SettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SettingView : UserControl
    {
        IContainerProvider _conprovider;

        /// <summary>
        /// The container is kept so the report view can be resolved when the button is clicked.
        /// </summary>
        public SettingView(IContainerProvider containerProvider)
        {
            InitializeComponent();
            _conprovider = containerProvider;
        }

        private void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            // Resolves ReportDayListView twice; the module registers it once, so both are the
            // day-list page the user opened. The picture is written beside the program.
            _conprovider.Resolve<ReportDayListView>().SaveImageToFile(_conprovider.Resolve<ReportDayListView>().gridChart, System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "p004.png"));
        }
    }
}
