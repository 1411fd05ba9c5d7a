// The contracts that need no WPF; the tests compile this file too.
using System.Threading;
using Contracts.Contents;
using Contracts.Services;
using DomainClasses.Models;

namespace Contracts.Contents
{
	/// <summary>
	/// Implemented by ModuleViewModel, which sets CardIsInserted from these two calls.
	/// </summary>
	public interface ICardEvents
	{
		void CardInserted();
		void CardRemoved();
	}
}

namespace Contracts.Controllers
{
	public interface IController
	{
		ITerminalService TerminalService { get; }
		string SoftwareVersion { get; }
		string LicenseKey { get; set; }
		string Address { get; set; }
		string CountryCode { get; set; }
		Thread MainThread { get; set; }
		/// <summary>
		/// Set by a module view each time it loads, so it holds the module shown most recently.
		/// </summary>
		ICardEvents ActiveViewModel { get; set; }
	}
}

namespace Contracts.Services
{
	public interface ITerminalService
	{
		string CurrentTerminal { get; }
		/// <summary>
		/// Returns whether a reader was found; TerminalService then stores its name in
		/// CurrentTerminal.
		/// </summary>
		bool IntializeReader();
	}

	public interface ICardDataService
	{
	}
}

namespace Contracts.ContentServices.Authentication
{
	public interface IAuthenticationService
	{
		User CurrentUser { get; }
		void LogInStandardUser();
		bool LogIn(string password);
	}
}

namespace Contracts.Repositories
{
	public interface ISettingRepository
	{
		void SetKey(string key, object value);
		/// <summary>
		/// Returns defaultValue only when the key is absent; SettingRepository hands back stored
		/// values as strings.
		/// </summary>
		object GetKey(string key, object defaultValue);
	}
}

namespace DomainClasses.Models
{
	public class Role
	{
	}

	public class AdminRole : Role
	{
	}

	/// <summary>
	/// The role is fixed at construction; a new login creates a new User.
	/// </summary>
	public class User
	{
		public User(Role role)
		{
			Role = role;
		}
		public Role Role { get; }
	}
}
