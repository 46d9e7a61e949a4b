/*
 * A screen with no state or behaviour beyond an empty constructor.
 */
using Caliburn.Micro;

namespace MainApp.ViewModels
{
	class NoDrivesViewModel : Screen
	{
		public NoDrivesViewModel()
		{
		}
	}
}
