/*
 * Drives the main window: it swaps module views into the main content region, watches smart card
 * readers and cards, and handles the window's own buttons. Reader data flows through
 * RefreshReaderListCommand, which lists readers, fills Readers, clears EventHistory and rebuilds
 * the card monitor. Card events are appended to EventHistory, and for one reader name they are
 * also forwarded by GetEvents to the event aggregator and to the controller's active view model.
 * Most module commands follow one pattern: set the window state, deactivate the active views, then
 * reuse an existing view or add and activate a new one. Initialize or ManuelInitialize loads the
 * animation, puts the login view in the region and creates the authentication service, which the
 * settings command needs.
 */
using Contracts.Contents;
using Contracts.ContentServices.Authentication;
using Contracts.ContentServices.Cash;
using Contracts.ContentServices.CardBack;
using Contracts.ContentServices.Blacklist;
using Contracts.ContentServices.CustomerBase;
using Contracts.Controllers;
using Contracts.Events;
using Contracts.Helpers;
using Contracts.Regions;
using Contracts.Repositories;
using Contracts.Services;
using Contracts.ContentServices.AutoBallCard;
using Contracts.ContentServices.Import;
using DomainClasses.Models;
using PCSC;
using PCSC.Monitoring;
using PCSC.Reactive;
using PCSC.Reactive.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SC_Cash.Strings;

namespace SC_Cash.ViewModels
{
 public class MainWindowViewModel : ViewModelBase, IDisposable
	{
		/// <summary>
		/// Owns the reactive collections, commands and pipelines built in the constructor, and
		/// releases them all in Dispose(bool).
		/// </summary>
		readonly CompositeDisposable disposables = new();
		private WindowState windowState = WindowState.Normal;
		/// <summary>
		/// Current card monitor subscription. SubscribeToReaderEvents disposes it before building a
		/// new one, so each refresh leaves at most one card monitor live.
		/// </summary>
		private IDisposable subscription;
		[DllImport("User32", EntryPoint = "ShowWindow")]
		private static extern int ShowWindow(int hwnd, int nCmdShow);
		/// <summary>
		/// Standard Win32 nCmdShow value for showing a window minimized, passed to ShowWindow
		/// below.
		/// </summary>
		const int SW_SHOWMINIMIZED = 2;
		/// <summary>
		/// Most module commands set this to Normal and the statistics command sets it to Maximized.
		/// WindowStateEvent also sets it through SetWindowState.
		/// </summary>
		public WindowState WindowState
		{
			get { return windowState; }
			set { SetProperty(ref windowState, value); }
		}
		private readonly IEventAggregator eventAggregator;
		private readonly IRegionManager regionManager;
		private readonly IContainerProvider containerProvider;
		private readonly IDialogService dialogService;
		private readonly IController appController;
		private readonly ILoggerFacade logger;
		private readonly IDeviceMonitorFactory deviceMonitorFactory;
		/// <summary>
		/// Reader attach and detach monitor, created once in the constructor and disposed only in
		/// Dispose(bool).
		/// </summary>
		private readonly IDisposable subscriptionDeviceMonitor;
		/// <summary>
		/// Null until InitAuthentificationService runs from Initialize or ManuelInitialize.
		/// ExecuteShowSettingsModuleCommand reads CurrentUser from it, so one of those must run
		/// first.
		/// </summary>
		private IAuthenticationService authenticationService;

		private DelegateCommand minimizeWindowCommand;
		private DelegateCommand maximizeWindowCommand;
		private DelegateCommand closeWindowCommand;
		private DelegateCommand showLoginCommand;

		/// <summary>
		/// Starts false. Each aggregator event subscribed in the constructor only ever sets it to
		/// true.
		/// </summary>
		private bool navigationIsEnabled;
		/// <summary>
		/// Set to true by CustomerBaseEvent. Nothing in this class sets it back to false, and the
		/// same holds for LoginIsChecked and CashIsChecked.
		/// </summary>
		public bool CustomerBaseIsChecked
		{
			get { return customerBaseIsChecked; }
			set { SetProperty(ref customerBaseIsChecked, value); }
		}
		public bool LoginIsChecked
		{
			get { return loginIsChecked; }
			set { SetProperty(ref loginIsChecked, value); }
		}
		public bool CashIsChecked
		{
			get { return cashIsChecked; }
			set { SetProperty(ref cashIsChecked, value); }
		}

		private string softwareVersion;
		private string licenseKey;
		private string readerName;
		private object contentAnimation;
		private bool cashIsChecked;
		private bool loginIsChecked;
		public object ContentAnimation
		{
			get { return contentAnimation; }
			set { SetProperty(ref contentAnimation, value); }
		}
		public bool NavigationIsEnabled
		{
			get { return navigationIsEnabled; }
			set { SetProperty(ref navigationIsEnabled, value); }
		}
		public string SoftwareVersion
		{
			get { return softwareVersion; }
			set { SetProperty(ref softwareVersion, value); }
		}
		public string LicenseKey
		{
			get { return licenseKey; }
			set { SetProperty(ref licenseKey, value); }
		}
		public string ReaderName
		{
			get { return readerName; }
			set { SetProperty(ref readerName, value); }
		}
		/// <summary>
		/// Every event from the card monitor is appended here. It is cleared on each reader
		/// refresh, by ClearEventListCommand and in OnError.
		/// </summary>
		public ReactiveCollection<MonitorEvent> EventHistory { get; }
		/// <summary>
		/// Reader names from the latest successful refresh. OnError empties it.
		/// </summary>
		public ReactiveCollection<string> Readers { get; }
		public ReactiveCommand RefreshReaderListCommand { get; }
		public ReactiveCommand ClearEventListCommand { get; }

		private ICommand showCashModuleCommand;
		/// <summary>
		/// Each command is created on the first read of its property and cached in its backing
		/// field, so bindings always get the same instance.
		/// </summary>
		public ICommand ShowCashModuleCommand => showCashModuleCommand ?? (showCashModuleCommand = new DelegateCommand(ExecuteShowCashModuleCommand));
		private ICommand showCardBackModuleCommand;
		public ICommand ShowCardBackModuleCommand => showCardBackModuleCommand ?? (showCardBackModuleCommand = new DelegateCommand(ExecuteShowCardBackModuleCommand));
		private ICommand showBlacklistModuleCommand;
		public ICommand ShowBlacklistCommand => showBlacklistModuleCommand ?? (showBlacklistModuleCommand = new DelegateCommand(ExecuteShowBlacklistModuleCommand));
		private ICommand showCustomerBaseModuleCommand;
		private bool customerBaseIsChecked;
		public ICommand ShowCustomerBaseModuleCommand => showCustomerBaseModuleCommand ?? (showCustomerBaseModuleCommand = new DelegateCommand(ExecuteShowCustomerBaseModuleCommand));
		private ICommand showSettingsModuleCommand;
		public ICommand ShowSettingsModuleCommand => showSettingsModuleCommand ?? (showSettingsModuleCommand = new DelegateCommand(ExecuteShowSettingsModuleCommand));
		private ICommand showStatisticModuleCommand;
		public ICommand CloseWindowCommand => closeWindowCommand ?? (closeWindowCommand = new DelegateCommand(ExecuteCloseWindowCommand));
		public ICommand MinimizeWindowCommand => minimizeWindowCommand ?? (minimizeWindowCommand = new DelegateCommand(ExecuteMinimizeWindowCommand));
		public ICommand MaximizeWindowCommand => maximizeWindowCommand ?? (maximizeWindowCommand = new DelegateCommand(ExecuteMaximizeWindowCommand));
		public ICommand ShowLoginCommand => showLoginCommand ?? (showLoginCommand = new DelegateCommand(ExecuteShowLoginCommand));
		private ICommand showAutoBallCardModuleCommand;
		public ICommand ShowStatisticModuleCommand => showStatisticModuleCommand ?? (showStatisticModuleCommand = new DelegateCommand(ExecuteShowStatisticModuleCommand));
		public ICommand ShowAutoBallCardModuleCommand => showAutoBallCardModuleCommand ?? (showAutoBallCardModuleCommand = new DelegateCommand(ExecuteShowAutoBallCardModuleCommand));
		private DelegateCommand windowStateChangedCommand;
		private ICommand showDataImportMenuCommand;
		private readonly ITerminalService terminalService;

		public ICommand WindowStateChangedCommand => windowStateChangedCommand ?? (windowStateChangedCommand = new DelegateCommand(ExecuteWindowStateChangedCommand));
		public ICommand ShowDataImportMenuCommand => showDataImportMenuCommand ?? (showDataImportMenuCommand = new DelegateCommand(ExecuteShowDataImportMenuCommand));
		/// <summary>
		/// Follows the same reuse-or-add pattern as the card modules, but does not refresh the
		/// reader list first.
		/// </summary>
		private void ExecuteShowDataImportMenuCommand()
		{
			WindowState = WindowState.Normal;
			var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
			ViewsHelper.DeactivateActiveViews(region);
			// If the helper reports success, the existing view is reused. Otherwise a new view
			// model is resolved, its view is added with a scoped region manager and activated, and
			// that manager is handed to the view model.
			if (ViewsHelper.TryActivateViewModel<IDataImportMenuViewModel>(region)) return;
			var viewModel = containerProvider.Resolve<IDataImportMenuViewModel>();
			var scopedRegionManager = region.Add(viewModel.View);
			region.Activate(viewModel.View);
			viewModel.ScopedRegionManager = scopedRegionManager;
		}
		/// <summary>
		/// Normal and Minimized both minimize the main windows of every process with the given
		/// name. Maximized leaves them alone, and an undefined enum value throws.
		/// </summary>
		private void ExecuteWindowStateChangedCommand()
		{
			switch (WindowState)
			{
				case WindowState.Normal:
				case WindowState.Minimized:
					var result = Process.GetProcessesByName("SystemCard");
					foreach (var process in result)
					{
						ShowWindow((int)process.MainWindowHandle, SW_SHOWMINIMIZED);
					}
					break;
				case WindowState.Maximized:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Refreshes the reader list before showing the module, so the card monitor is rebuilt
		/// against the readers attached right now.
		/// </summary>
		private void ExecuteShowAutoBallCardModuleCommand()
		{
			WindowState = WindowState.Normal;
			RefreshReaderListCommand.Execute();
			var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
			ViewsHelper.DeactivateActiveViews(region);
			if (ViewsHelper.TryActivateViewModel<IAutoBallCardViewModel>(region)) return;
			var viewModel = containerProvider.Resolve<IAutoBallCardViewModel>();
			var scopedRegionManager = region.Add(viewModel.View);
			region.Activate(viewModel.View);
			viewModel.ScopedRegionManager = scopedRegionManager;
		}

		/// <summary>
		/// Both the reuse path and the new-view path end with the window maximized. This command
		/// does not refresh the readers.
		/// </summary>
		private void ExecuteShowStatisticModuleCommand()
		{
			var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
			ViewsHelper.DeactivateActiveViews(region);
			if (ViewsHelper.TryActivateViewModel<Contracts.ContentServices.Statistics.IStatisticViewModel>(region))
			{
				WindowState = WindowState.Maximized;
				return;
			}
			var viewModel = containerProvider.Resolve<Contracts.ContentServices.Statistics.IStatisticViewModel>();
			var scopedRegionManager = region.Add(viewModel.View);
			region.Activate(viewModel.View);
			viewModel.ScopedRegionManager = scopedRegionManager;
			WindowState = WindowState.Maximized;
		}

		private void ExecuteShowBlacklistModuleCommand()
		{
			WindowState = WindowState.Normal;
			RefreshReaderListCommand.Execute();
			var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
			ViewsHelper.DeactivateActiveViews(region);
			if (ViewsHelper.TryActivateViewModel<IBlacklistViewModel>(region)) return;
			var viewModel = containerProvider.Resolve<IBlacklistViewModel>();
			var scopedRegionManager = region.Add(viewModel.View);
			region.Activate(viewModel.View);
			viewModel.ScopedRegionManager = scopedRegionManager;
		}
		/// <summary>
		/// Admin example: an existing settings view is reactivated. Non-admin example: each call
		/// adds a new settings view but leaves it inactive, then adds a login view whose SourceView
		/// points at it. Only the login view model gets a scoped region manager in the non-admin
		/// branch.
		/// </summary>
		private void ExecuteShowSettingsModuleCommand()
		{
			WindowState = WindowState.Normal;
			var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
			ViewsHelper.DeactivateActiveViews(region);
			// For an admin, an existing settings view is reactivated and reused instead of being
			// added a second time.
			if (authenticationService.CurrentUser.Role is AdminRole && ViewsHelper.TryActivateViewModel<ISettingsMenuViewModel>(region)) return;
			var viewModel = containerProvider.Resolve<ISettingsMenuViewModel>();
			var scopedRegionManager = region.Add(viewModel.View);
			if (authenticationService.CurrentUser.Role is not AdminRole)
			{
				region.Deactivate(viewModel.View);
				var loginViewModel = containerProvider.Resolve<ILoginViewModel>();
				loginViewModel.SourceView = viewModel.View;
				loginViewModel.IsVisible = Visibility.Visible;
				var loginScoped = region.Add(loginViewModel.View);
				loginViewModel.ScopedRegionManager = loginScoped;
			}
			else
			{
				region.Activate(viewModel.View);
				viewModel.ScopedRegionManager = scopedRegionManager;
			}
		}
		/// <summary>
		/// Here the view is added and activated without handing the scoped region manager returned
		/// by Add to the view model.
		/// </summary>
		private void ExecuteShowCustomerBaseModuleCommand()
		{
			WindowState = WindowState.Normal;
			RefreshReaderListCommand.Execute();
			var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
			ViewsHelper.DeactivateActiveViews(region);
			if (ViewsHelper.TryActivateViewModel<ICustomerBaseViewModel>(region)) return;
			var viewModel = containerProvider.Resolve<ICustomerBaseViewModel>();
			region.Add(viewModel.View);
			region.Activate(viewModel.View);
		}
		private void ExecuteShowCashModuleCommand()
		{
			WindowState = WindowState.Normal;
			RefreshReaderListCommand.Execute();
			var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
			ViewsHelper.DeactivateActiveViews(region);
			if (ViewsHelper.TryActivateViewModel<ICashViewModel>(region)) return;
			var viewModel = containerProvider.Resolve<ICashViewModel>();
			var scopedRegionManager = region.Add(viewModel.View);
			region.Activate(viewModel.View);
			viewModel.ScopedRegionManager = scopedRegionManager;
		}
		private void ExecuteShowCardBackModuleCommand()
		{
			WindowState = WindowState.Normal;
			RefreshReaderListCommand.Execute();
			var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
			ViewsHelper.DeactivateActiveViews(region);
			if (ViewsHelper.TryActivateViewModel<ICardBackViewModel>(region)) return;
			var viewModel = containerProvider.Resolve<ICardBackViewModel>();
			var scopedRegionManager = region.Add(viewModel.View);
			region.Activate(viewModel.View);
			viewModel.ScopedRegionManager = scopedRegionManager;
		}
		/// <summary>
		/// Shows the login view visibly, without the automatic login that Initialize performs.
		/// </summary>
		private void ExecuteShowLoginCommand()
		{
			WindowState = WindowState.Normal;
			ManuelInitialize();
		}
		/// <summary>
		/// The resource lookups use the literal texts as keys in the current UI culture. Answering
		/// No leaves the application running.
		/// </summary>
		private void ExecuteCloseWindowCommand()
		{
			Process currentProcess = Process.GetCurrentProcess();
			currentProcess.MinWorkingSet = currentProcess.MinWorkingSet; // trim process memory by
																		 //setting the minimum working set memory size
			if (MessageBox.Show(SR.ResourceManager.GetString("Wollen Sie wirklich die Anwendung schliessen?", Thread.CurrentThread.CurrentUICulture),
					SR.ResourceManager.GetString("Anwendung", Thread.CurrentThread.CurrentUICulture),
					MessageBoxButton.YesNo,
					MessageBoxImage.Warning
				) == MessageBoxResult.No)
			{
				return;
			}
			ShutdownServices();
			App.Current.Shutdown();
		}
		private void ShutdownServices()
		{
		}
		/// <summary>
		/// Acts on the main window directly rather than on the bound WindowState. Maximized becomes
		/// Normal, and Normal or Minimized becomes Maximized. Nothing happens when there is no main
		/// window.
		/// </summary>
		private void ExecuteMaximizeWindowCommand()
		{
			if (Application.Current.MainWindow != null)
				Application.Current.MainWindow.WindowState = Application.Current.MainWindow.WindowState ==
				                                             WindowState.Maximized
					? WindowState.Normal
					: WindowState.Maximized;
		}
		/// <summary>
		/// Static because it only touches Application.Current. It does nothing when there is no
		/// main window.
		/// </summary>
		private static void ExecuteMinimizeWindowCommand()
		{
			if (Application.Current.MainWindow != null)
				Application.Current.MainWindow.WindowState = WindowState.Minimized;
		}

		/// <summary>
		/// The collections and commands exist before their pipelines subscribe, and the first
		/// refresh runs only after subscribing, so the initial reader list goes through the full
		/// pipeline.
		/// </summary>
		public MainWindowViewModel(IEventAggregator eventAggregator,
			IRegionManager regionManager,
			IContainerProvider containerProvider,
			IDialogService dialogService,
			IController appController,
			ILoggerFacade logger,
			IContextFactory contextFactory,
			IMonitorFactory monitorFactory,
			IDeviceMonitorFactory deviceMonitorFactory,
			ICardDataService cardDataService)
		{
			terminalService = appController.TerminalService;
			this.eventAggregator = eventAggregator;
			this.regionManager = regionManager;
			this.containerProvider = containerProvider;
			this.dialogService = dialogService;
			this.appController = appController;
			this.logger = logger;
			this.deviceMonitorFactory = deviceMonitorFactory;
			Readers = new ReactiveCollection<string>().AddTo(disposables);
			EventHistory = new ReactiveCollection<MonitorEvent>().AddTo(disposables);
			RefreshReaderListCommand = new ReactiveCommand().AddTo(disposables);
			ClearEventListCommand = new ReactiveCommand().AddTo(disposables);
			// Any event the device monitor raises is described and logged at debug level, and errors
			// go to OnError.
			subscriptionDeviceMonitor = deviceMonitorFactory
				.CreateObservable(SCardScope.System)
				.Select(GetDeviceMonitorEvent)
				.Do(Log)
				.Subscribe(
					_ => { },
					OnError);
			// Each refresh lists readers, replaces the displayed list and rebuilds the card
			// monitor, in that order. A failed refresh is logged, and the next one runs again.
			RefreshReaderListCommand
				.Select(_ => GetReaderNames(contextFactory))
				.Do(UpdateReaderList)
				.Do(readerNames => SubscribeToReaderEvents(monitorFactory, readerNames))
				.Do(_ => { }, exception => logger.Log(exception.Message, Category.Exception, Priority.High))
				.Retry()
				.Subscribe()
				.AddTo(disposables);
			// Clears only the event history. The reader list is kept.
			ClearEventListCommand
				.Do(_ => EventHistory.ClearOnScheduler())
				.Subscribe()
				.AddTo(disposables);
			// Listing readers can fail, for example when no smart card context can be established.
			// Startup continues with an empty reader list.
			try
			{
				RefreshReaderListCommand.Execute();
			}
			catch (Exception exception)
			{
				logger.Log(exception.Message, Category.Exception, Priority.High);
			}
			// Copies the controller's version and license key into the bound properties once.
			// ChangedLicenseEvent refreshes the license key later.
			SoftwareVersion = this.appController.SoftwareVersion;
			LicenseKey = this.appController.LicenseKey;
			this.eventAggregator.GetEvent<LoginActiveEvent>().Subscribe(() =>
			{
				NavigationIsEnabled = true;
				LoginIsChecked = true;
			});
			this.eventAggregator.GetEvent<CashActiveEvent>().Subscribe(() =>
			{
				NavigationIsEnabled = true;
				CashIsChecked = true;
			});
			this.eventAggregator.GetEvent<CustomerBaseEvent>().Subscribe(() =>
			{
				NavigationIsEnabled = true;
				CustomerBaseIsChecked = true;
			});
			this.eventAggregator.GetEvent<NavigationIsEnabledEvent>().Subscribe(() => NavigationIsEnabled = true);
			this.eventAggregator.GetEvent<ChangedLicenseEvent>().Subscribe((() =>
			{
				LicenseKey = this.appController.LicenseKey;
			}));
			// ReaderName shows the terminal service's CurrentTerminal as it stands after the
			// reader initialization call.
			var result = terminalService.IntializeReader();
			ReaderName = terminalService.CurrentTerminal;
			// Other modules can publish RefreshReaderListEvent to rerun the same list, update and
			// resubscribe pipeline.
			this.eventAggregator.GetEvent<RefreshReaderListEvent>()
				.Subscribe(() => RefreshReaderListCommand.Execute());
			this.eventAggregator.GetEvent<WLanServerEvent>().Subscribe(StartWlanServer);
			this.eventAggregator.GetEvent<WindowStateEvent>().Subscribe(SetWindowState);
			// The login navigation entry starts checked.
			LoginIsChecked = true;
		}
		/// <summary>
		/// Routes WindowStateEvent through the property so that change notification is raised.
		/// </summary>
		private void SetWindowState(WindowState state)
		{
			WindowState = state;
		}

		private void StartWlanServer(bool start)
		{
		}

		/// <summary>
		/// Turns a device monitor event into a debug line. Example: ReadersAttached with readers A
		/// and B gives "Event type ReadersAttached, (readers: A, B)". Types other than the three
		/// listed are also logged by name at exception level.
		/// </summary>
		private string GetDeviceMonitorEvent(DeviceMonitorEvent ev)
		{
			switch (ev)
			{
				case DeviceMonitorInitialized e:
					foreach (var readerName in e.Readers)
					{
					}
					break;
				case ReadersDetached e:
					foreach (var readerName in e.Readers)
					{
					}
					break;
				case ReadersAttached e:
					foreach (var readerName in e.Readers)
					{
					}
					break;
				default:
					logger.Log(ev.GetType().Name ?? "", Category.Exception, Priority.High);

					break;
			}

			return $"Event type {ev.GetType().Name}, (readers: {string.Join(", ", ev.Readers)})";
		}
		/// <summary>
		/// Debug category with no priority. Used by the device monitor pipeline and by GetEvents.
		/// </summary>
		private void Log(string message)
		{
			logger.Log(message, Category.Debug, Priority.None);
		}

		/// <summary>
		/// Writes the address, country code, license key and card type 1 into the settings
		/// repository, then reads the country code and license key back into the controller. GetKey
		/// results are cast to string, so a stored non-string value would throw here.
		/// </summary>
		private void InitAuthentificationService()
		{
			authenticationService = containerProvider.Resolve<IAuthenticationService>();

			var setter = containerProvider.Resolve<ISettingRepository>();
			setter.SetKey(nameof(appController.Address), appController.Address);
			setter.SetKey("CountryCode", App.CountryCode);
			setter.SetKey("LicenseKey", App.LicenseKey);
			setter.SetKey("CardType", 1);

			appController.CountryCode = (string)setter.GetKey("CountryCode", App.CountryCode);
			appController.LicenseKey = (string)setter.GetKey("LicenseKey", App.LicenseKey);
			LicenseKey = appController.LicenseKey;
		}

		/// <summary>
		/// LoadStandardAnimation returns an already finished task, so the await continues on the
		/// calling thread. The region is emptied, the login view is shown visible, and the
		/// authentication service is created only on the first call.
		/// </summary>
		private async void ManuelInitialize()
		{
			await LoadStandardAnimation().ConfigureAwait(false);
			var loginViewModel = containerProvider.Resolve<ILoginViewModel>();
			var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
			region.RemoveAll();
			loginViewModel.IsVisible = Visibility.Visible;
			var scopedRegionManager = region.Add(loginViewModel.View);
			loginViewModel.ScopedRegionManager = scopedRegionManager;
			if (authenticationService == null) InitAuthentificationService();
		}

		/// <summary>
		/// Same as ManuelInitialize, except the login view stays collapsed and an automatic login
		/// is attempted. Being async void, any exception it throws cannot be caught by the caller.
		/// </summary>
		public async void Initialize()
		{
			await LoadStandardAnimation().ConfigureAwait(false);
			var loginViewModel = containerProvider.Resolve<ILoginViewModel>();
			var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
			region.RemoveAll();
			loginViewModel.IsVisible = Visibility.Collapsed;
			var scopedRegionManager = region.Add(loginViewModel.View);
			loginViewModel.ScopedRegionManager = scopedRegionManager;
			loginViewModel.LogInAutomatically();
			if (authenticationService == null) InitAuthentificationService();
		}

		/// <summary>
		/// Reads the XAML file relative to the current working directory and parses it on the
		/// current synchronization context's scheduler. The parsed object becomes ContentAnimation.
		/// </summary>
		private Task LoadStandardAnimation()
		{
			//  Lesen der Datei "Animation.xaml" aus dem Ordner "Templates"
			Task loadUiTask;
			try
			{
				loadUiTask = Task
					.Factory
					.StartNew(() =>
						{
							byte[] byteArray = File.ReadAllBytes("Templates\\Animation.xaml");
							using (MemoryStream stream = new())
							{
								stream.Write(byteArray, 0, byteArray.Length);
								stream.Flush();
								stream.Seek(0, SeekOrigin.Begin);
								var content = System.Windows.Markup.XamlReader.Load(stream);
								ContentAnimation = content;
							}
						},
						CancellationToken.None,
						TaskCreationOptions.None,
						TaskScheduler.FromCurrentSynchronizationContext());
				// Blocking here makes the method synchronous, so the task it returns is always
				// already completed.
				loadUiTask.Wait();
			}
			catch (AggregateException aggrException)
			{
				// Each read or parse failure is logged, and a completed task is returned so the
				// callers go on with ContentAnimation unchanged.
				foreach (var ex in aggrException.InnerExceptions)
				{
					logger.Log(ex.Message, Category.Exception, Priority.Medium);
				}
				loadUiTask = Task.CompletedTask;
			}
			return loadUiTask;
		}

		/// <summary>
		/// Stores the given thread on the controller as its main thread.
		/// </summary>
		public void SetThread(Thread mt)
		{
			appController.MainThread = mt;
		}
		#region snippet_GetReaderNames

		/// <summary>
		/// The system-scope context is released by the using declaration once the names are read.
		/// Failures propagate into the refresh pipeline, where they are logged and the pipeline is
		/// resubscribed.
		/// </summary>
		private static string[] GetReaderNames(IContextFactory contextFactory)
		{
			using var ctx = contextFactory.Establish(SCardScope.System);
			return ctx.GetReaders();
		}

		#endregion snippet_GetReaderNames

		#region snippet_UpdateReaderList

		/// <summary>
		/// Runs before SubscribeToReaderEvents, so events from the old monitor are cleared before
		/// the new list appears. Every change goes through the collections' schedulers.
		/// </summary>
		private void UpdateReaderList(IEnumerable<string> readerNames)
		{
			Readers.ClearOnScheduler();
			EventHistory.ClearOnScheduler();
			Readers.AddRangeOnScheduler(readerNames);
		}
		#endregion snippet_UpdateReaderList

		#region snippet_SubscribeToReaderEvents

		/// <summary>
		/// The old subscription is disposed before the count check. Example: two readers get one
		/// monitor covering both, while zero readers leave no card monitor running.
		/// </summary>
		private void SubscribeToReaderEvents(IMonitorFactory monitorFactory,
			IReadOnlyCollection<string> readerNames)
		{
			subscription?.Dispose();
			if (readerNames.Count <= 0)
			{
				return;
			}
			// Each event is first recorded in EventHistory and then handed to GetEvents. An error
			// ends this subscription until the next refresh builds a new one.
			subscription = monitorFactory
				.CreateObservable(SCardScope.System, readerNames)
				.Do(ev => EventHistory.AddOnScheduler(ev))
				.Do(ev => GetEvents(ev))
				.Subscribe(
					_ => { },
					OnError);
		}
		/// <summary>
		/// Events from other readers stop here after being recorded in EventHistory. The cases are
		/// tested in order, so the last case only sees card info events not matched above.
		/// </summary>
		private void GetEvents(MonitorEvent ev)
		{
			if (ev.ReaderName != "ACS ACR122 0") return;
			ICardEvents viewModel = null;
			switch (ev)
			{
				// Status changes are ignored; only insertion and removal reach the aggregator and
				// the active view model.
				case CardStatusChanged _:
					break;
				case CardRemoved:
					// The aggregator event is published first, then the view model currently
					// registered as active on the controller, if any, is told. Whatever is active at that
					// moment receives the card, not the module that was active when the card was
					// inserted.
					eventAggregator.GetEvent<CardEjectedEvent>().Publish();
					viewModel = appController.ActiveViewModel;
					viewModel?.CardRemoved();
					Log($"Card removed");
					break;
				case CardInserted:
					eventAggregator.GetEvent<CardAttachedEvent>().Publish();
					viewModel = appController.ActiveViewModel;
					viewModel?.CardInserted();
					Log($"Card inserted");
					break;
				case MonitorInitialized _:
					Log("Monitor Initialized");
					break;
				case MonitorCardInfoEvent _:
					Log("Monitor CardInfo: " + ev.GetType().FullName);
					break;
			}
		}

		#endregion snippet_SubscribeToReaderEvents

		/// <summary>
		/// Shared error handler for both monitors. It prints the message to the debug output and
		/// empties both lists, so the window shows no readers until a later refresh succeeds.
		/// </summary>
		private void OnError(Exception exception)
		{
			Debug.Print(exception.Message);
			Readers.ClearOnScheduler();
			EventHistory.ClearOnScheduler();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// With disposing false nothing is released. Otherwise the device monitor, the current card
		/// monitor and then every composite-owned resource are disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposing) return;

			subscriptionDeviceMonitor?.Dispose();
			subscription?.Dispose();
			disposables.Dispose();
		}
	}
}
