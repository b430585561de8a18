using Prism.Ioc;
using Zenrozo.EWS.Client.PageModule.Views;

namespace Zenrozo.EWS.Client.PageModule
{
    public partial class PageModuleProfile
    {
        /// <summary>The views a user opens as a page, each registered for navigation under its class name.</summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<EarlyWarningView>();
            containerRegistry.RegisterForNavigation<EventListView>();
            containerRegistry.RegisterForNavigation<EventStatView>();
            containerRegistry.RegisterForNavigation<FocalMechanismView>();
            containerRegistry.RegisterForNavigation<ReportView>();
            containerRegistry.RegisterForNavigation<ReportDayListView>();
            containerRegistry.RegisterForNavigation<StereogramView>();
            containerRegistry.RegisterForNavigation<WaveformView>();
            containerRegistry.RegisterForNavigation<SearchView>();
            containerRegistry.RegisterForNavigation<SettingView>();
        }
    }
}
