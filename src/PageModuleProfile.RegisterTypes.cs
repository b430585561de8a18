using Prism.Ioc;
using Prism.Unity;
using Unity;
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
            // One day-list view: the page the user opens is the one SettingView's capture resolves.
            containerRegistry.RegisterSingleton<ReportDayListView>();
            containerRegistry.GetContainer().RegisterFactory<object>(nameof(ReportDayListView), c => c.Resolve<ReportDayListView>());
            containerRegistry.RegisterForNavigation<StereogramView>();
            containerRegistry.RegisterForNavigation<WaveformView>();
            containerRegistry.RegisterForNavigation<SearchView>();
            containerRegistry.RegisterForNavigation<SettingView>();
        }
    }
}
