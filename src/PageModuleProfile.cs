/*
 * Shows the early warning view and the title view in their regions once Prism initializes this
 * module.
 */
using Prism.Ioc;
using Prism.Modularity;
using Zenrozo.EWS.Client.PageModule.Views;

namespace Zenrozo.EWS.Client.PageModule
{
    public partial class PageModuleProfile : IModule
    {

        public void OnInitialized(IContainerProvider containerProvider)
        {
            var regionManager = containerProvider.Resolve<Prism.Regions.IRegionManager>();

            regionManager.RequestNavigate("MainContentRegion", nameof(EarlyWarningView));
            // Unlike navigation, this also shows the view if the region is created later.
            regionManager.RegisterViewWithRegion("TitleRegion", typeof(TitleView));
        }
        
    }
}
