// Stands in for Caliburn.Micro's WPF ViewModelBinder, ConventionManager and View.Model (the
// Caliburn.Micro package is not served): sets the view's DataContext, binds each x:Name element to the
// view model member of that name (a check box's IsChecked, a text block's Text, a content control's
// View.Model; a method as a button's action guarded by Can<Name>), shows a view model placed in
// View.Model, and attaches the view to the view model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
	public static class View
	{
		public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
			"Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

		public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

		public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

		static void OnModelChanged(DependencyObject targetLocation, DependencyPropertyChangedEventArgs args)
		{
			if (args.OldValue == args.NewValue || targetLocation is not ContentControl host)
				return;

			if (args.NewValue == null)
			{
				host.Content = null;
				return;
			}

			UIElement view = ViewLocator.LocateForModel(args.NewValue, targetLocation, null);
			ViewModelBinder.Bind(args.NewValue, view, null);
			host.Content = view;
		}
	}

	public static class ViewModelBinder
	{
		public static void Bind(object viewModel, DependencyObject view, object context)
		{
			if (view is FrameworkElement element)
			{
				element.DataContext = viewModel;

				List<FrameworkElement> named = NamedElements(element).ToList();
				foreach (FrameworkElement namedElement in named)
				{
					if (!BindAction(viewModel, namedElement))
						BindProperty(viewModel.GetType(), namedElement);
				}
			}

			if (viewModel is IViewAware viewAware)
				viewAware.AttachView(view, context);
		}

		/// <summary>
		/// The x:Name elements of this view, not those inside a nested view.
		/// </summary>
		static IEnumerable<FrameworkElement> NamedElements(FrameworkElement root)
		{
			Stack<object> pending = new Stack<object>(LogicalTreeHelper.GetChildren(root).Cast<object>());
			while (pending.Count > 0)
			{
				if (pending.Pop() is not FrameworkElement element)
					continue;
				if (!string.IsNullOrEmpty(element.Name))
					yield return element;
				if (element is not UserControl && element is not Window)
					foreach (object child in LogicalTreeHelper.GetChildren(element))
						pending.Push(child);
			}
		}

		static void BindProperty(Type viewModelType, FrameworkElement element)
		{
			PropertyInfo property = viewModelType.GetProperty(element.Name,
				BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			if (property == null)
				return;

			DependencyProperty target;
			switch (element)
			{
				case ToggleButton _:
					target = ToggleButton.IsCheckedProperty;
					break;
				case ContentControl _:
					target = View.ModelProperty;
					break;
				case TextBlock _:
					target = TextBlock.TextProperty;
					break;
				default:
					return;
			}

			// A binding written in the view wins over the convention.
			if (BindingOperations.IsDataBound(element, target))
				return;

			BindingOperations.SetBinding(element, target, new Binding(property.Name)
			{
				Mode = property.CanWrite && target != View.ModelProperty ? BindingMode.TwoWay : BindingMode.OneWay,
			});
		}

		static bool BindAction(object viewModel, FrameworkElement element)
		{
			MethodInfo method = viewModel.GetType().GetMethod(element.Name,
				BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			if (method == null || method.GetParameters().Length != 0 || element is not ButtonBase button)
				return false;

			button.Click += (s, e) => Message.Invoke(viewModel, method, new object[0]);

			// Can<Name> guards the action: the button is enabled only while it is true.
			if (viewModel.GetType().GetProperty("Can" + method.Name) != null
				&& !BindingOperations.IsDataBound(button, UIElement.IsEnabledProperty))
				BindingOperations.SetBinding(button, UIElement.IsEnabledProperty, new Binding("Can" + method.Name) { Mode = BindingMode.OneWay });
			return true;
		}
	}
}
