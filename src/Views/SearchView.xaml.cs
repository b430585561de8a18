/*
 * Code-behind for the search view, whose constructor only loads the layout declared in markup.
 */
using System.Windows.Controls;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// SearchView.xaml 的交互逻辑
    /// </summary>
    public partial class SearchView : UserControl
    {
        public SearchView()
        {
            InitializeComponent();
        }
    }
}
