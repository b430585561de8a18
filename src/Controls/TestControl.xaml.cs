/*
 * Code-behind for TestControl that only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenrozo.EWS.Client.PageModule.Controls
{
    /// <summary>
    /// TestControl.xaml 的交互逻辑
    /// </summary>
    public partial class TestControl : UserControl
    {
        public TestControl()
        {
            InitializeComponent();
        }
    }
}
