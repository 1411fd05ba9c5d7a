/*
 * Forwards every change of the window state to the WindowStateChangedCommand of the
 * MainWindowViewModel; the cast works because App sets DataContext before Show.
 */
using System.Windows;
using SC_Cash.ViewModels;

namespace SC_Cash
{
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
			StateChanged += (_, _) => ((MainWindowViewModel)DataContext).WindowStateChangedCommand.Execute(null);
		}
	}
}
