/*
 * Defines the module screens. They share one base class that builds a ModuleView, makes itself the
 * controller's active card-event receiver whenever that view loads, and tracks card presence in
 * CardIsInserted. The subclasses differ only by the display name they pass to the base. App
 * registers them as transient, so every resolve creates a new view model and a new view.
 */
using Contracts.Contents;
using Contracts.ContentServices.AutoBallCard;
using Contracts.ContentServices.Blacklist;
using Contracts.ContentServices.CardBack;
using Contracts.ContentServices.Cash;
using Contracts.ContentServices.CustomerBase;
using Contracts.ContentServices.Import;
using Contracts.ContentServices.Statistics;
using Contracts.Controllers;
using Prism.Regions;
using SC_Cash.Views;

namespace SC_Cash.ViewModels
{
	/// <summary>
	/// The base of the module screens: the view shows the module's name and whether a card is inserted.
	/// </summary>
	public abstract class ModuleViewModel : ViewModelBase, ICardEvents
	{
		private bool cardIsInserted;

		protected ModuleViewModel(IController appController, string name)
		{
			Name = name;
			// Exactly one view is built per view model, and its bindings read from this object.
			var view = new ModuleView { DataContext = this };
			// The main window hands card events to the view model registered as active.
			view.Loaded += (_, _) => appController.ActiveViewModel = this;
			View = view;
		}
		public string Name { get; }
		public object View { get; }
		public IRegionManager ScopedRegionManager { get; set; }
		/// <summary>
		/// SetProperty raises PropertyChanged only on a real change, so two CardInserted calls in a
		/// row notify only once.
		/// </summary>
		public bool CardIsInserted
		{
			get { return cardIsInserted; }
			set { SetProperty(ref cardIsInserted, value); }
		}
		public void CardInserted() => CardIsInserted = true;
		public void CardRemoved() => CardIsInserted = false;
	}

	public class CashViewModel : ModuleViewModel, ICashViewModel
	{
		/// <summary>
		/// Each subclass only forwards the controller and its fixed display name; the same holds
		/// for the classes below.
		/// </summary>
		public CashViewModel(IController appController) : base(appController, "Kasse") { }
	}

	public class CardBackViewModel : ModuleViewModel, ICardBackViewModel
	{
		public CardBackViewModel(IController appController) : base(appController, "Kartenrückgabe") { }
	}

	public class BlacklistViewModel : ModuleViewModel, IBlacklistViewModel
	{
		public BlacklistViewModel(IController appController) : base(appController, "Sperrliste") { }
	}

	public class CustomerBaseViewModel : ModuleViewModel, ICustomerBaseViewModel
	{
		public CustomerBaseViewModel(IController appController) : base(appController, "Kundenstamm") { }
	}

	public class AutoBallCardViewModel : ModuleViewModel, IAutoBallCardViewModel
	{
		public AutoBallCardViewModel(IController appController) : base(appController, "Ballkartenautomat") { }
	}

	public class DataImportMenuViewModel : ModuleViewModel, IDataImportMenuViewModel
	{
		public DataImportMenuViewModel(IController appController) : base(appController, "Datenimport") { }
	}

	public class StatisticViewModel : ModuleViewModel, IStatisticViewModel
	{
		public StatisticViewModel(IController appController) : base(appController, "Statistik") { }
	}

	public class SettingsMenuViewModel : ModuleViewModel, ISettingsMenuViewModel
	{
		public SettingsMenuViewModel(IController appController) : base(appController, "Einstellungen") { }
	}
}
