/*
 * Code-behind for a user control whose constructor only loads its XAML, alongside a plain value
 * type that holds two string names.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// EventListView.xaml 的交互逻辑
    /// </summary>
    public partial class EventListView : UserControl
    {
        public EventListView()
        {
            InitializeComponent();

            
        }

       
    }

    public struct EventAinimationElement
    {
        public string EllName { get; set; }
        public string GStopName { get; set; }
    }

  
}
