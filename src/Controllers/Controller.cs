/*
 * Holds the app-wide state that all users of the IController singleton share: the terminal
 * service, version, license key, address, country code, UI thread and the view model that receives
 * card events. The properties are plain setters with no checks.
 */
using System.Threading;
using Contracts.Contents;
using Contracts.Controllers;
using Contracts.Services;

namespace SC_Cash.Controllers
{
	public class Controller : IController
	{
		public Controller(ITerminalService terminalService)
		{
			TerminalService = terminalService;
		}
		public ITerminalService TerminalService { get; }
		public string SoftwareVersion => GetType().Assembly.GetName().Version?.ToString();
		public string LicenseKey { get; set; }
		public string Address { get; set; }
		public string CountryCode { get; set; }
		public Thread MainThread { get; set; }
		public ICardEvents ActiveViewModel { get; set; }
	}
}
