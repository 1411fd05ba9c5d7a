/*
 * Checks that SettingRepository saves values as strings in its file and that a new instance reads
 * them back. Also checks that AuthenticationService gives the admin role only for the stored
 * AdminPassword. Each test works on a random file in the temp folder and deletes it at the end.
 */
using System.IO;
using DomainClasses.Models;
using SC_Cash.Services;
using Xunit;

namespace SC_Cash.Tests
{
	public class SettingsAndAuthenticationTests
	{
		/// <summary>
		/// xUnit creates a new instance of the class for each test, so each test gets its own
		/// random path.
		/// </summary>
		private readonly string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		[Fact]
		public void SettingRepositoryKeepsValuesInItsFile()
		{
			var settingRepository = new SettingRepository(path);
			settingRepository.SetKey("CardType", 1);
			Assert.Equal("1", settingRepository.GetKey("CardType", null));
			// A fresh repository rereads the file, which shows that SetKey wrote the value to
			// disk.
			settingRepository = new SettingRepository(path);
			Assert.Equal("1", settingRepository.GetKey("CardType", null));
			// A key that was never set returns the given default.
			Assert.Equal("DE", settingRepository.GetKey("CountryCode", "DE"));
			File.Delete(path);
		}

		[Fact]
		public void OnlyTheAdminPasswordLogsTheAdminIn()
		{
			var settingRepository = new SettingRepository(path);
			var authenticationService = new AuthenticationService(settingRepository);
			authenticationService.LogInStandardUser();
			settingRepository.SetKey("AdminPassword", "");
			// An empty password is refused even when the stored password is empty as well.
			Assert.False(authenticationService.LogIn(""));
			settingRepository.SetKey("AdminPassword", "geheim");
			Assert.False(authenticationService.LogIn("falsch"));
			// The failed attempt leaves the standard user logged in.
			Assert.IsNotType<AdminRole>(authenticationService.CurrentUser.Role);
			Assert.True(authenticationService.LogIn("geheim"));
			Assert.IsType<AdminRole>(authenticationService.CurrentUser.Role);
			File.Delete(path);
		}
	}
}
