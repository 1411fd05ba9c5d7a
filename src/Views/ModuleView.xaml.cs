/*
 * Code-behind of the module screen; it only initializes the component, and its bindings come from
 * the ModuleViewModel set as DataContext.
 */
using System.Windows.Controls;

namespace SC_Cash.Views
{
	public partial class ModuleView : UserControl
	{
		public ModuleView()
		{
			InitializeComponent();
		}
	}
}
