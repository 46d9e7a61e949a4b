// Stands in for Caliburn.Micro's WPF ViewLocator (the Caliburn.Micro package is not served): finds
// the view type for a view model by the naming the files follow (Foo.ViewModels.BarViewModel ->
// Foo.Views.BarView) in AssemblySource, and creates it.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
	public static class ViewLocator
	{
		public static Func<Type, DependencyObject, object, Type> LocateTypeForModelType = (modelType, displayLocation, context) =>
		{
			string name = modelType.FullName;
			int tick = name.IndexOf('`');
			if (tick >= 0)
				name = name.Substring(0, tick);
			if (!name.EndsWith("ViewModel"))
				return null;

			name = name.Substring(0, name.Length - "Model".Length).Replace(".ViewModels.", ".Views.");
			return AssemblySource.Instance
				.Select(a => a.GetType(name, false))
				.FirstOrDefault(t => t != null && typeof(UIElement).IsAssignableFrom(t));
		};

		public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
		{
			// A view model already shown keeps its view, as long as that view is not in use elsewhere.
			if (model is IViewAware viewAware && viewAware.GetView(context) is UIElement cached
				&& (cached is Window || VisualTreeParent(cached) == null))
				return cached;

			Type viewType = LocateTypeForModelType(model.GetType(), displayLocation, context);
			if (viewType == null)
				return new TextBlock { Text = $"Cannot find view for {model.GetType()}." };

			UIElement view = (UIElement)Activator.CreateInstance(viewType);
			// A XAML view without a constructor of its own has not loaded its markup yet.
			viewType.GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.Instance)?.Invoke(view, null);
			return view;
		}

		static DependencyObject VisualTreeParent(UIElement element)
			=> System.Windows.Media.VisualTreeHelper.GetParent(element) ?? (element as FrameworkElement)?.Parent;
	}
}
