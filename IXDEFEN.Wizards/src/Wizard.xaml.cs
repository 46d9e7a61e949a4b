using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace IXDEFEN.Wizards
{
	/// <summary>
	/// Shows the current page of its data context's Pages with the navigation buttons, and closes
	/// its window when Finish or Cancel is left to the navigator.
	/// </summary>
	public partial class Wizard : UserControl
	{
		public static readonly DependencyProperty PagesProperty = DependencyProperty.Register(
			nameof(Pages), typeof(IList<IPage>), typeof(Wizard), new PropertyMetadata(null, OnPagesChanged));

		public Wizard()
		{
			InitializeComponent();
			SetBinding(PagesProperty, new Binding(nameof(Pages)));
		}

		public IList<IPage> Pages
		{
			get { return (IList<IPage>)GetValue(PagesProperty); }
			set { SetValue(PagesProperty, value); }
		}

		private static void OnPagesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Wizard wizard = (Wizard)d;
			if (e.NewValue is IList<IPage> pages)
			{
				Navigator navigator = new Navigator(pages);
				navigator.CloseRequested += (s, args) => Window.GetWindow(wizard)?.Close();
				wizard.root.DataContext = navigator;
				navigator.Start();
			}
		}

		private void OnElementClick(object sender, RoutedEventArgs e)
		{
			((NavigationElement)((FrameworkElement)sender).DataContext).Invoke();
		}
	}
}
