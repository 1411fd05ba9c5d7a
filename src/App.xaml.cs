/*
 * Builds the dependency-injection container at startup, registers the window's content area as the
 * main region, and gives the window its view model; on exit it disposes the container. The event
 * aggregator, region manager, controller, services, settings repository and main window view model
 * are singletons shared by everything the container resolves. Each module view model is transient,
 * so every resolve builds a new view model with its own view. OnStartup keeps a fixed order:
 * scheduler, container, window and region, view model, Show, then Initialize.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using Contracts.Contents;
using Contracts.ContentServices.Authentication;
using Contracts.ContentServices.AutoBallCard;
using Contracts.ContentServices.Blacklist;
using Contracts.ContentServices.CardBack;
using Contracts.ContentServices.Cash;
using Contracts.ContentServices.CustomerBase;
using Contracts.ContentServices.Import;
using Contracts.ContentServices.Statistics;
using Contracts.Controllers;
using Contracts.Regions;
using Contracts.Repositories;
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
		/// <summary>
		/// Set only in OnStartup, so it is null before startup has built the container.
		/// </summary>
		private ServiceProvider serviceProvider;

		/// <summary>
		/// Read once when App's static members are first used, from the current region settings,
		/// for example "DE" for Germany.
		/// </summary>
		public static string CountryCode { get; } = RegionInfo.CurrentRegion.TwoLetterISORegionName;
		public static string LicenseKey { get; } = string.Empty;

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			// The card monitor reports from other threads; the bound collections change on the UI thread.
			ReactivePropertyScheduler.SetDefault(UIDispatcherScheduler.Default);
			// The SettingRepository is built here, so settings.json next to the executable is read
			// at this point rather than on first use. ServiceProviderContainer gets the provider
			// itself injected, so its Resolve calls reach these same registrations.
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
				.AddSingleton<ISettingRepository>(new SettingRepository(Path.Combine(AppContext.BaseDirectory, "settings.json")))
				.AddSingleton<IAuthenticationService, AuthenticationService>()
				.AddTransient<ILoginViewModel, LoginViewModel>()
				.AddTransient<ICashViewModel, CashViewModel>()
				.AddTransient<ICardBackViewModel, CardBackViewModel>()
				.AddTransient<IBlacklistViewModel, BlacklistViewModel>()
				.AddTransient<ICustomerBaseViewModel, CustomerBaseViewModel>()
				.AddTransient<IAutoBallCardViewModel, AutoBallCardViewModel>()
				.AddTransient<IDataImportMenuViewModel, DataImportMenuViewModel>()
				.AddTransient<IStatisticViewModel, StatisticViewModel>()
				.AddTransient<ISettingsMenuViewModel, SettingsMenuViewModel>()
				.BuildServiceProvider();
			var window = new MainWindow();
			var regionManager = serviceProvider.GetRequiredService<IRegionManager>();
			// Puts the window's MainContent control into the singleton region manager under the
			// MainContentRegion name, so every service that gets IRegionManager from the container
			// sees this one region.
			regionManager.Regions[KnownRegionNames.MainContentRegion] = new Region(regionManager, window.MainContent);
			var viewModel = serviceProvider.GetRequiredService<MainWindowViewModel>();
			window.DataContext = viewModel;
			// Passes the thread running OnStartup, which is the UI thread, to the view model.
			viewModel.SetThread(Thread.CurrentThread);
			window.Show();
			// Called only after the window is shown.
			viewModel.Initialize();
		}

		/// <summary>Disposing the container disposes the main window's view model.</summary>
		protected override void OnExit(ExitEventArgs e)
		{
			// The null check covers the case where the container was never built. Disposing the
			// container also disposes the other IDisposable services it created.
			serviceProvider?.Dispose();
			base.OnExit(e);
		}
	}
}
