using System.Windows;
using System.Windows.Controls;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// ReportImageView.xaml 的交互逻辑
    /// </summary>
    public partial class ReportImageView : UserControl
    {
        /// <summary>
        /// Empty placeholder view; only loads its XAML.
        /// </summary>
        public ReportImageView()
        {
            InitializeComponent();
        }
    }
}
