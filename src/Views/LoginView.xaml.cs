/*
 * Code-behind of the login view: a click on the login button passes the password box's text to the
 * LoginViewModel set as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using SC_Cash.ViewModels;

namespace SC_Cash.Views
{
	public partial class LoginView : UserControl
	{
		public LoginView()
		{
			InitializeComponent();
		}
		private void OnLogInClick(object sender, RoutedEventArgs e)
		{
			((LoginViewModel)DataContext).LogIn(Password.Password);
		}
	}
}
