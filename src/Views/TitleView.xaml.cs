/*
 * Code-behind for the title view, whose constructor only loads its markup-defined layout.
 */
using System.Windows.Controls;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// TitleView.xaml 的交互逻辑
    /// </summary>
    public partial class TitleView : UserControl
    {
        public TitleView()
        {
            InitializeComponent();
        }
    }
}
