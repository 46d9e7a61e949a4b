// Stands in for Caliburn.Micro's WPF ViewModelBinder, ConventionManager and View.Model (the
// Caliburn.Micro package is not served): sets the view's DataContext, binds each x:Name element to the
// view model member of that name (properties by the element's usual property, methods as the
// element's action guarded by Can<Name>), shows a view model placed in View.Model, and attaches the
// view to the view model.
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
				case Selector selector:
					target = ItemsControl.ItemsSourceProperty;
					BindSelectedItem(viewModelType, selector, property.Name);
					break;
				case ItemsControl _:
					target = ItemsControl.ItemsSourceProperty;
					break;
				case ToggleButton _:
					target = ToggleButton.IsCheckedProperty;
					break;
				case ButtonBase _:
					target = ContentControl.ContentProperty;
					break;
				case ContentControl _:
					target = property.PropertyType.IsValueType || property.PropertyType == typeof(string)
						? ContentControl.ContentProperty
						: View.ModelProperty;
					break;
				case TextBox _:
					target = TextBox.TextProperty;
					break;
				case TextBlock _:
					target = TextBlock.TextProperty;
					break;
				case Image _:
					target = Image.SourceProperty;
					break;
				case RangeBase _:
					target = RangeBase.ValueProperty;
					break;
				default:
					// Any other element shows or hides with a bool of its name.
					target = UIElement.VisibilityProperty;
					break;
			}

			// A binding written in the view wins over the convention.
			if (BindingOperations.IsDataBound(element, target)
				|| target == UIElement.VisibilityProperty && property.PropertyType != typeof(bool))
				return;

			BindingOperations.SetBinding(element, target, new Binding(property.Name)
			{
				Mode = property.CanWrite && target != UIElement.VisibilityProperty && target != View.ModelProperty
					? BindingMode.TwoWay : BindingMode.OneWay,
				Converter = target == UIElement.VisibilityProperty ? new BooleanToVisibilityConverter() : null,
			});

			// Items that are view models show their own views; plain values show as text.
			Type itemType = property.PropertyType.GetInterfaces().Concat(new[] { property.PropertyType })
				.FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
				?.GetGenericArguments()[0];
			if (element is ItemsControl items && items.ItemTemplate == null && string.IsNullOrEmpty(items.DisplayMemberPath)
				&& itemType != null && !itemType.IsValueType && itemType != typeof(string))
				items.ItemTemplate = ViewPerItemTemplate();
		}

		/// <summary>
		/// Drives -> SelectedDrive, ActiveDrive or CurrentDrive, whichever the view model has.
		/// </summary>
		static void BindSelectedItem(Type viewModelType, Selector selector, string itemsName)
		{
			string singular = itemsName.EndsWith("ies") ? itemsName.Substring(0, itemsName.Length - 3) + "y"
				: itemsName.EndsWith("s") ? itemsName.Substring(0, itemsName.Length - 1) : itemsName;
			PropertyInfo selected = new[] { "Selected", "Active", "Current" }
				.Select(prefix => viewModelType.GetProperty(prefix + singular))
				.FirstOrDefault(p => p != null);
			if (selected != null && !BindingOperations.IsDataBound(selector, Selector.SelectedItemProperty))
				BindingOperations.SetBinding(selector, Selector.SelectedItemProperty, new Binding(selected.Name) { Mode = BindingMode.TwoWay });
		}

		/// <summary>
		/// Each item of a list shows its own view model's view.
		/// </summary>
		static DataTemplate ViewPerItemTemplate()
		{
			FrameworkElementFactory host = new FrameworkElementFactory(typeof(ContentControl));
			host.SetBinding(View.ModelProperty, new Binding());
			host.SetValue(Control.IsTabStopProperty, false);
			host.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
			host.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);
			return new DataTemplate { VisualTree = host };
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
