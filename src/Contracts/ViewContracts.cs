/*
 * Declares the contracts that need WPF and Prism. Each module view model exposes a view it builds
 * itself and a settable region manager. The interfaces add nothing to IModuleViewModel; they give
 * the container a separate registration key for each module. The file also holds the login
 * contract, the Prism event types, the region name constant and helpers that switch the active
 * view of a region. The event types carry no payload, except WLanServerEvent (a bool) and
 * WindowStateEvent (a WindowState).
 */
using System.Linq;
using System.Windows;
using Prism.Events;
using Prism.Regions;

namespace Contracts.Contents
{
	public interface IModuleViewModel
	{
		/// <summary>
		/// The view model builds this element itself and sets its DataContext to itself, which is
		/// how TryActivateViewModel finds a view by view-model type.
		/// </summary>
		object View { get; }
		/// <summary>
		/// LoginViewModel.LogIn reads this to reach the main region, so it must be set before an
		/// admin login that has a SourceView.
		/// </summary>
		IRegionManager ScopedRegionManager { get; set; }
	}

	public interface ISettingsMenuViewModel : IModuleViewModel { }
}

namespace Contracts.ContentServices.Cash
{
	public interface ICashViewModel : Contents.IModuleViewModel { }
}

namespace Contracts.ContentServices.CardBack
{
	public interface ICardBackViewModel : Contents.IModuleViewModel { }
}

namespace Contracts.ContentServices.Blacklist
{
	public interface IBlacklistViewModel : Contents.IModuleViewModel { }
}

namespace Contracts.ContentServices.CustomerBase
{
	public interface ICustomerBaseViewModel : Contents.IModuleViewModel { }
}

namespace Contracts.ContentServices.AutoBallCard
{
	public interface IAutoBallCardViewModel : Contents.IModuleViewModel { }
}

namespace Contracts.ContentServices.Import
{
	public interface IDataImportMenuViewModel : Contents.IModuleViewModel { }
}

namespace Contracts.ContentServices.Statistics
{
	public interface IStatisticViewModel : Contents.IModuleViewModel { }
}

namespace Contracts.ContentServices.Authentication
{
	public interface ILoginViewModel : Contents.IModuleViewModel
	{
		/// <summary>
		/// The view to show again after a successful admin login; when it is null the region is
		/// left as it is.
		/// </summary>
		object SourceView { get; set; }
		Visibility IsVisible { get; set; }
		/// <summary>
		/// Logs in the standard user, which needs no password.
		/// </summary>
		void LogInAutomatically();
	}
}

namespace Contracts.Events
{
	public class LoginActiveEvent : PubSubEvent { }

	public class CashActiveEvent : PubSubEvent { }

	public class CustomerBaseEvent : PubSubEvent { }

	public class NavigationIsEnabledEvent : PubSubEvent { }

	public class ChangedLicenseEvent : PubSubEvent { }

	public class RefreshReaderListEvent : PubSubEvent { }

	public class CardEjectedEvent : PubSubEvent { }

	public class CardAttachedEvent : PubSubEvent { }

	public class WLanServerEvent : PubSubEvent<bool> { }

	public class WindowStateEvent : PubSubEvent<WindowState> { }
}

namespace Contracts.Regions
{
	public static class KnownRegionNames
	{
		/// <summary>
		/// nameof makes the region name the string "MainContentRegion".
		/// </summary>
		public const string MainContentRegion = nameof(MainContentRegion);
	}
}

namespace Contracts.Helpers
{
	public static class ViewsHelper
	{
		public static void DeactivateActiveViews(IRegion region)
		{
			// The active views are copied first, so deactivating does not change the sequence
			// while it is being enumerated.
			foreach (var view in region.ActiveViews.ToList()) region.Deactivate(view);
		}

		/// <summary>Activates the view whose DataContext is a T and tells whether there was one.</summary>
		public static bool TryActivateViewModel<T>(IRegion region)
		{
			// Views that are not FrameworkElements are skipped. When several views match, only the
			// first one is activated.
			var view = region.Views.OfType<FrameworkElement>().FirstOrDefault(v => v.DataContext is T);
			if (view == null) return false;
			region.Activate(view);
			return true;
		}
	}
}
