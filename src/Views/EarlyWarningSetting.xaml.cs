/*
 * Code-behind for the early warning settings user control; its constructor only loads the XAML
 * layout.
 */
using System.Windows.Controls;
namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// EarlyWarningSetting.xaml 的交互逻辑
    /// </summary>
    public partial class EarlyWarningSetting : UserControl
    {
        public EarlyWarningSetting()
        {
            InitializeComponent();
        }
    }
}
