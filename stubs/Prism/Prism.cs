// Stands in for Prism, which the package registry here does not serve: only the members SC_Cash calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;

namespace Prism.Mvvm
{
	public abstract class BindableBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
			storage = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			return true;
		}
	}
}

namespace Prism.Commands
{
	public class DelegateCommand : ICommand
	{
		private readonly Action executeMethod;

		public DelegateCommand(Action executeMethod)
		{
			this.executeMethod = executeMethod;
		}
		/// <summary>
		/// This stub drops subscriptions to CanExecuteChanged, unlike Prism's DelegateCommand,
		/// which keeps them and raises them on RaiseCanExecuteChanged.
		/// </summary>
		public event EventHandler CanExecuteChanged { add { } remove { } }
		public bool CanExecute(object parameter) => true;
		public void Execute(object parameter) => executeMethod();
	}
}

namespace Prism.Events
{
	public interface IEventAggregator
	{
		TEvent GetEvent<TEvent>() where TEvent : new();
	}

	public class EventAggregator : IEventAggregator
	{
		private readonly Dictionary<Type, object> events = new();

		public TEvent GetEvent<TEvent>() where TEvent : new()
		{
			lock (events)
			{
				if (!events.TryGetValue(typeof(TEvent), out var pubSubEvent))
					events[typeof(TEvent)] = pubSubEvent = new TEvent();
				return (TEvent)pubSubEvent;
			}
		}
	}

	public class PubSubEvent<TPayload>
	{
		private readonly List<Action<TPayload>> subscribers = new();

		/// <summary>
		/// This stub keeps every subscriber by a strong reference and offers no unsubscribe, unlike
		/// Prism, which by default holds a weak reference and returns a SubscriptionToken.
		/// </summary>
		public void Subscribe(Action<TPayload> action)
		{
			lock (subscribers) subscribers.Add(action);
		}
		public void Publish(TPayload payload)
		{
			Action<TPayload>[] actions;
			lock (subscribers) actions = subscribers.ToArray();
			foreach (var action in actions) action(payload);
		}
	}

	public class PubSubEvent : PubSubEvent<object>
	{
		public void Subscribe(Action action) => Subscribe(_ => action());
		public void Publish() => Publish(null);
	}
}

namespace Prism.Ioc
{
	public interface IContainerProvider
	{
		T Resolve<T>();
	}

	/// <summary>Hands every resolve on to the Microsoft.Extensions.DependencyInjection container.</summary>
	public class ServiceProviderContainer : IContainerProvider
	{
		private readonly IServiceProvider serviceProvider;

		public ServiceProviderContainer(IServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}
		public T Resolve<T>() => serviceProvider.GetRequiredService<T>();
	}
}

namespace Prism.Logging
{
	public enum Category { Debug, Exception }

	public enum Priority { None, High, Medium }

	public interface ILoggerFacade
	{
		void Log(string message, Category category, Priority priority);
	}

	public class TraceLogger : ILoggerFacade
	{
		public void Log(string message, Category category, Priority priority) =>
			Trace.WriteLine($"{category} {priority}: {message}");
	}
}

namespace Prism.Regions
{
	public interface IRegionManager
	{
		IDictionary<string, IRegion> Regions { get; }
	}

	public class RegionManager : IRegionManager
	{
		public IDictionary<string, IRegion> Regions { get; } = new Dictionary<string, IRegion>();
	}

	public interface IRegion
	{
		IEnumerable<object> Views { get; }
		IEnumerable<object> ActiveViews { get; }
		IRegionManager Add(object view);
		void Activate(object view);
		void Deactivate(object view);
		void RemoveAll();
	}

	/// <summary>Shows its one active view in a ContentControl.</summary>
	public class Region : IRegion
	{
		private readonly List<object> views = new();
		private readonly IRegionManager regionManager;
		private readonly ContentControl host;

		public Region(IRegionManager regionManager, ContentControl host)
		{
			this.regionManager = regionManager;
			this.host = host;
		}
		public IEnumerable<object> Views => views;
		public IEnumerable<object> ActiveViews => host.Content == null ? Enumerable.Empty<object>() : new[] { host.Content };

		/// <summary>The added view is shown when no view is active.</summary>
		public IRegionManager Add(object view)
		{
			views.Add(view);
			host.Content ??= view;
			return regionManager;
		}
		/// <summary>
		/// In this stub, Activate and Deactivate accept a view that was never added, unlike Prism's
		/// Region, which throws for a view it does not contain.
		/// </summary>
		public void Activate(object view) => host.Content = view;
		public void Deactivate(object view)
		{
			if (host.Content == view) host.Content = null;
		}
		public void RemoveAll()
		{
			views.Clear();
			host.Content = null;
		}
	}
}

namespace Prism.Services.Dialogs
{
	public interface IDialogService
	{
	}

	public class DialogService : IDialogService
	{
	}
}
