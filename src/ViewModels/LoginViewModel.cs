/*
 * Backs the login view. It builds its own LoginView, passes passwords to the authentication
 * service, and publishes LoginActiveEvent after every successful login. After an admin login it
 * hides itself and can switch the main region back to the view the user came from.
 */
using System.Threading;
using System.Windows;
using Contracts.ContentServices.Authentication;
using Contracts.Events;
using Contracts.Regions;
using Prism.Events;
using Prism.Regions;
using SC_Cash.Strings;
using SC_Cash.Views;

namespace SC_Cash.ViewModels
{
	public class LoginViewModel : ViewModelBase, ILoginViewModel
	{
		private readonly IAuthenticationService authenticationService;
		private readonly IEventAggregator eventAggregator;
		private Visibility isVisible;
		private string message;

		public LoginViewModel(IAuthenticationService authenticationService, IEventAggregator eventAggregator)
		{
			this.authenticationService = authenticationService;
			this.eventAggregator = eventAggregator;
			// The DataContext is set to this object so that LoginView's click handler can cast it
			// back and call LogIn.
			View = new LoginView { DataContext = this };
		}
		public object View { get; }
		public IRegionManager ScopedRegionManager { get; set; }
		public object SourceView { get; set; }
		public Visibility IsVisible
		{
			get { return isVisible; }
			set { SetProperty(ref isVisible, value); }
		}
		public string Message
		{
			get { return message; }
			set { SetProperty(ref message, value); }
		}

		public void LogInAutomatically()
		{
			authenticationService.LogInStandardUser();
			// Publishes the same payload-less event as an admin login, so subscribers cannot tell
			// the two apart from the event alone.
			eventAggregator.GetEvent<LoginActiveEvent>().Publish();
		}

		/// <summary>
		/// The admin login hides this view and, when the settings asked for it, shows the settings view.
		/// </summary>
		public void LogIn(string password)
		{
			if (!authenticationService.LogIn(password))
			{
				// The German text is the resource key and is looked up in the current UI culture;
				// when the key is missing, ResourceManager returns null and Message becomes null.
				Message = SR.ResourceManager.GetString("Das Passwort ist falsch.", Thread.CurrentThread.CurrentUICulture);
				return;
			}
			// Subscribers run during Publish, before IsVisible changes.
			eventAggregator.GetEvent<LoginActiveEvent>().Publish();
			IsVisible = Visibility.Collapsed;
			if (SourceView == null) return;
			// ScopedRegionManager is read only on this path, so it needs to be set only when a
			// SourceView is given.
			var region = ScopedRegionManager.Regions[KnownRegionNames.MainContentRegion];
			region.Deactivate(View);
			region.Activate(SourceView);
		}
	}
}
