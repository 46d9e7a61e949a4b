// Stands in for Caliburn.Micro's WPF IWindowManager/WindowManager (the Caliburn.Micro package is not
// served): finds and binds the view model's view, puts it in a window if it is not one, activates the
// view model, shows the window and deactivates the view model when the window closes.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
	public interface IWindowManager
	{
		Task<bool?> ShowDialogAsync(object rootModel);

		Task ShowWindowAsync(object rootModel);
	}

	public class WindowManager : IWindowManager
	{
		public virtual async Task<bool?> ShowDialogAsync(object rootModel)
		{
			Window window = await CreateWindowAsync(rootModel, isDialog: true);
			return window.ShowDialog();
		}

		public virtual async Task ShowWindowAsync(object rootModel)
		{
			Window window = await CreateWindowAsync(rootModel, isDialog: false);
			window.Show();
		}

		protected virtual async Task<Window> CreateWindowAsync(object rootModel, bool isDialog)
		{
			UIElement view = ViewLocator.LocateForModel(rootModel, null, null);
			Window window = view as Window ?? new Window
			{
				Content = view,
				SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
			};

			// A view put in a window is bound itself, so its x:Name elements are found.
			ViewModelBinder.Bind(rootModel, view, null);
			window.DataContext = rootModel;

			if (rootModel is IHaveDisplayName && !BindingOperations.IsDataBound(window, Window.TitleProperty))
				window.SetBinding(Window.TitleProperty, new Binding(nameof(IHaveDisplayName.DisplayName)) { Mode = BindingMode.OneWay });

			if (isDialog)
			{
				Window owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
				if (owner != null && owner != window)
					window.Owner = owner;
			}

			if (rootModel is IActivate activate)
				await activate.ActivateAsync(CancellationToken.None);

			if (rootModel is IDeactivate deactivate)
				window.Closed += async (s, e) => await deactivate.DeactivateAsync(true, CancellationToken.None);

			return window;
		}
	}
}
