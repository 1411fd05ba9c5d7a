/*
 * The common base of the app's view models; it adds nothing to BindableBase, whose SetProperty
 * notifies only when a value changes.
 */
using Prism.Mvvm;

namespace SC_Cash.ViewModels
{
	public abstract class ViewModelBase : BindableBase
	{
	}
}
