using System.Windows.Controls;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// WaveformView.xaml 的交互逻辑
    /// </summary>
    public partial class WaveformView : UserControl
    {
        /// <summary>
        /// Code-behind for the waveform view. The constructor only loads the layout declared in
        /// markup.
        /// </summary>
        public WaveformView()
        {
            InitializeComponent();
        }
    }
}
