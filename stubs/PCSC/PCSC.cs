// Stands in for the PCSC and PCSC.Reactive packages, which the package registry here does not serve.
// A card reader is a device: the reader names come from the PCSC_READERS variable (split on ';'),
// and no card or reader is invented.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using PCSC.Reactive.Events;

namespace PCSC
{
	public enum SCardScope { System }

	public interface ISCardContext : IDisposable
	{
		string[] GetReaders();
	}

	public interface IContextFactory
	{
		ISCardContext Establish(SCardScope scope);
	}

	public class ContextFactory : IContextFactory
	{
		public ISCardContext Establish(SCardScope scope) => new SCardContext();
	}

	public class SCardContext : ISCardContext
	{
		public string[] GetReaders() => (Environment.GetEnvironmentVariable("PCSC_READERS") ?? "")
			.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		public void Dispose()
		{
		}
	}
}

namespace PCSC.Monitoring
{
	public interface IMonitorFactory
	{
		IObservable<MonitorEvent> CreateObservable(SCardScope scope, IEnumerable<string> readerNames);
	}

	/// <summary>Reports MonitorInitialized for each reader when subscribed, then stays open.</summary>
	public class MonitorFactory : IMonitorFactory
	{
		public IObservable<MonitorEvent> CreateObservable(SCardScope scope, IEnumerable<string> readerNames) =>
			readerNames.Select(name => (MonitorEvent)new MonitorInitialized { ReaderName = name })
				.ToObservable()
				.Concat(Observable.Never<MonitorEvent>());
	}

	public interface IDeviceMonitorFactory
	{
		IObservable<DeviceMonitorEvent> CreateObservable(SCardScope scope);
	}

	/// <summary>Reports DeviceMonitorInitialized with the listed readers when subscribed, then stays open.</summary>
	public class DeviceMonitorFactory : IDeviceMonitorFactory
	{
		private readonly IContextFactory contextFactory;

		public DeviceMonitorFactory(IContextFactory contextFactory)
		{
			this.contextFactory = contextFactory;
		}
		public IObservable<DeviceMonitorEvent> CreateObservable(SCardScope scope) =>
			Observable.Defer(() =>
			{
				using var context = contextFactory.Establish(scope);
				return Observable.Return<DeviceMonitorEvent>(new DeviceMonitorInitialized { Readers = context.GetReaders() });
			}).Concat(Observable.Never<DeviceMonitorEvent>());
	}
}

namespace PCSC.Reactive.Events
{
	public abstract class MonitorEvent
	{
		public string ReaderName { get; init; }
	}

	public class MonitorCardInfoEvent : MonitorEvent { }

	public class MonitorInitialized : MonitorCardInfoEvent { }

	public class CardInserted : MonitorCardInfoEvent { }

	public class CardRemoved : MonitorCardInfoEvent { }

	public class CardStatusChanged : MonitorCardInfoEvent { }

	public abstract class DeviceMonitorEvent
	{
		public IEnumerable<string> Readers { get; init; }
	}

	public class DeviceMonitorInitialized : DeviceMonitorEvent { }

	public class ReadersAttached : DeviceMonitorEvent { }

	public class ReadersDetached : DeviceMonitorEvent { }
}
