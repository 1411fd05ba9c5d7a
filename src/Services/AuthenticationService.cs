/*
 * Logs users in against the stored settings. The standard user needs no password; the admin must
 * give the password stored under AdminPassword. CurrentUser holds the last successful login and
 * stays null until one succeeds.
 */
using Contracts.ContentServices.Authentication;
using Contracts.Repositories;
using DomainClasses.Models;

namespace SC_Cash.Services
{
	public class AuthenticationService : IAuthenticationService
	{
		private readonly ISettingRepository settingRepository;

		public AuthenticationService(ISettingRepository settingRepository)
		{
			this.settingRepository = settingRepository;
		}
		public User CurrentUser { get; private set; }

		public void LogInStandardUser()
		{
			CurrentUser = new User(new Role());
		}

		/// <summary>Only the AdminPassword setting, when it is not empty, logs the admin in.</summary>
		public bool LogIn(string password)
		{
			// A failed attempt leaves CurrentUser unchanged. The comparison is ordinal and
			// case-sensitive, so "Geheim" does not match "geheim". When no AdminPassword is
			// stored, GetKey returns null and no given password matches it.
			if (string.IsNullOrEmpty(password) || password != (string)settingRepository.GetKey("AdminPassword", null))
				return false;
			CurrentUser = new User(new AdminRole());
			return true;
		}
	}
}
