// Stands in for Caliburn.Micro's WPF XamlPlatformProvider (the Caliburn.Micro package is not served;
// only Caliburn.Micro.Core is): runs Core's OnUIThread/Publish*OnUIThread on the WPF dispatcher,
// tells Screen when its view has loaded and closes the view's window for TryCloseAsync.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
	public class XamlPlatformProvider : IPlatformProvider
	{
		readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

		public bool InDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

		public bool PropertyChangeNotificationsOnUIThread => true;

		public void BeginOnUIThread(Action action) => _dispatcher.BeginInvoke(action);

		public Task OnUIThreadAsync(Func<Task> action) => _dispatcher.InvokeAsync(action).Task.Unwrap();

		public void OnUIThread(Action action)
		{
			if (_dispatcher.CheckAccess())
				action();
			else
				_dispatcher.Invoke(action);
		}

		public object GetFirstNonGeneratedView(object view) => view;

		public void ExecuteOnFirstLoad(object view, Action<object> handler)
		{
			if (view is not FrameworkElement element)
				return;
			if (element.IsLoaded)
			{
				handler(element);
				return;
			}
			RoutedEventHandler loaded = null;
			loaded = (s, e) =>
			{
				element.Loaded -= loaded;
				handler(element);
			};
			element.Loaded += loaded;
		}

		public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
		{
			if (view is not FrameworkElement element)
				return;
			EventHandler updated = null;
			updated = (s, e) =>
			{
				element.LayoutUpdated -= updated;
				handler(element);
			};
			element.LayoutUpdated += updated;
		}

		public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
		{
			foreach (object view in views)
			{
				// A window view, or a view the window manager put in a window of its own.
				if ((view as Window ?? (view as FrameworkElement)?.Parent as Window) is Window window)
				{
					return ct =>
					{
						// Setting a result closes a window shown as a dialog.
						if (dialogResult != null)
							window.DialogResult = dialogResult;
						else
							window.Close();
						return Task.FromResult(true);
					};
				}
			}
			return ct => Task.FromResult(true);
		}
	}
}
