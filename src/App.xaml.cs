using System.Globalization;
using System.Threading;
using System.Windows;
using Contracts.Controllers;
using Contracts.Regions;
using Contracts.Services;
using Microsoft.Extensions.DependencyInjection;
using PCSC;
using PCSC.Monitoring;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using SC_Cash.Controllers;
using SC_Cash.Services;
using SC_Cash.ViewModels;

namespace SC_Cash
{
	public partial class App : Application
	{
		private ServiceProvider serviceProvider;

		public static string CountryCode { get; } = RegionInfo.CurrentRegion.TwoLetterISORegionName;
		public static string LicenseKey { get; } = string.Empty;

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			// The card monitor reports from other threads; the bound collections change on the UI thread.
			ReactivePropertyScheduler.SetDefault(UIDispatcherScheduler.Default);
			serviceProvider = new ServiceCollection()
				.AddSingleton<IEventAggregator, EventAggregator>()
				.AddSingleton<IRegionManager, RegionManager>()
				.AddSingleton<IContainerProvider, ServiceProviderContainer>()
				.AddSingleton<ILoggerFacade, TraceLogger>()
				.AddSingleton<IDialogService, DialogService>()
				.AddSingleton<IContextFactory, ContextFactory>()
				.AddSingleton<IMonitorFactory, MonitorFactory>()
				.AddSingleton<IDeviceMonitorFactory, DeviceMonitorFactory>()
				.AddSingleton<IController, Controller>()
				.AddSingleton<ITerminalService, TerminalService>()
				.AddSingleton<ICardDataService, CardDataService>()
				.AddSingleton<MainWindowViewModel>()
				.BuildServiceProvider();
			var window = new MainWindow();
			var regionManager = serviceProvider.GetRequiredService<IRegionManager>();
			regionManager.Regions[KnownRegionNames.MainContentRegion] = new Region(regionManager, window.MainContent);
			var viewModel = serviceProvider.GetRequiredService<MainWindowViewModel>();
			window.DataContext = viewModel;
			viewModel.SetThread(Thread.CurrentThread);
			window.Show();
			viewModel.Initialize();
		}

		/// <summary>Disposing the container disposes the main window's view model.</summary>
		protected override void OnExit(ExitEventArgs e)
		{
			serviceProvider?.Dispose();
			base.OnExit(e);
		}
	}
}
