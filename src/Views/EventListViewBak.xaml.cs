/*
 * Code-behind for a user control whose constructor only builds the content declared in its XAML
 * through InitializeComponent; it adds no fields, handlers or logic of its own, so its behavior
 * lives in the markup.
 */
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.Models;
using Zenrozo.EWS.Client.PageModule.Common;
using Zenrozo.EWS.Client.PageModule.Views;
using Zenrozo.EWS.Client.IBLL;
using Zenrozo.EWS.Client.Entity;
using Zenrozo.Microseismic.BaseLib.Models;
using Prism.Events;
using FreeSql;
using System.Windows.Media.Media3D;

using Zenrozo.EWS.Client.PageModule.Services;

using System.Linq.Expressions;

namespace Zenrozo.EWS.Client.PageModule.Views
{
    /// <summary>
    /// EventList.xaml 的交互逻辑
    /// </summary>
    public partial class EventListViewBak : UserControl
    {
        public EventListViewBak()
        {
            InitializeComponent();
        }
    }
}
