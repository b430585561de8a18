/*
 * Code-behind for a user control that does nothing beyond building its XAML-declared content in
 * the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Zenrozo.EWS.Client.Common;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// EventManage.xaml 的交互逻辑
    /// </summary>
    public partial class EventQueryView: UserControl
    {
        public EventQueryView()
        {
            InitializeComponent();
        }     

    }
}
