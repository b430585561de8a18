/*
 * Starts the WPF client without a Prism bootstrapper. It configures log4net, builds a Unity
 * container wrapped for Prism and registers shared services. It then drives the module by hand,
 * calling RegisterTypes before and OnInitialized after showing the main window.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using log4net;
using log4net.Config;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using Unity;
using Zenrozo.EWS.Client.BLL;
using Zenrozo.EWS.Client.Common;
using Zenrozo.EWS.Client.IBLL;
using Zenrozo.EWS.Client.ILog;
using Zenrozo.EWS.Client.PageModule;
using Zenrozo.EWS.Client.PageModule.Views;

namespace Zenrozo.EWS.Client.Shell
{
    /// <summary>Creates the container, registers what the module's views and view models take, loads the settings,
    /// shows the window with its regions and initialises the module.</summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            XmlConfigurator.Configure(LogManager.GetRepository(typeof(LogHelper).Assembly));
            var unity = new UnityContainer();
            var container = new UnityContainerExtension(unity);
            // Set before anything is resolved, so Prism code that finds the container through
            // ContainerLocator gets this one.
            ContainerLocator.SetContainerExtension(container);
            // Registered instances are single objects for the whole app. ILogHelper and
            // ISearchMsEventBLL are registered by type, so each resolve gives a new object.
            unity.RegisterInstance<Dispatcher>(Dispatcher);
            unity.RegisterInstance<IEventAggregator>(new EventAggregator());
            unity.RegisterInstance<IRegionManager>(new RegionManager(container));
            unity.RegisterType<ILogHelper, LogHelper>();
            unity.RegisterType<ISearchMsEventBLL, SearchMsEventBLL>();
            // Runs GlobalConfig's static constructor now, so settings load at startup and any
            // failure there shows up here rather than inside a view.
            RuntimeHelpers.RunClassConstructor(typeof(GlobalConfig).TypeHandle);

            var module = new PageModuleProfile();
            module.RegisterTypes(container);
            // The module's registrations come first, so the window and its views can be resolved.
            // The window is shown before OnInitialized runs.
            var window = new MainWindow(unity.Resolve<IRegionManager>());
            MainWindow = window;
            window.Show();
            module.OnInitialized(container);
            // The selected event's waveform and focal mechanism stay beside every page.
            var regionManager = unity.Resolve<IRegionManager>();
            // Prism creates each view through the container when its region appears, or at once if
            // the region already exists.
            regionManager.RegisterViewWithRegion("WaveformRegion", typeof(WaveformView));
            regionManager.RegisterViewWithRegion("FocalMechanismRegion", typeof(FocalMechanismView));
        }
    }
}
