/*
 * Main window code-behind: after loading its XAML, it attaches shell and window notification
 * handlers to itself.
 */
using System.Windows.Controls;

using MainApp.Library;

using IXDEFEN.RocketUI.Windows;

namespace MainApp.Views
{
    public partial class MainWindowView : CustomWindow
    {
        public MainWindowView()
        {
            InitializeComponent();
            ShellNotifications.Attach(this);
            WindowNotifications.Attach(this);
        }
    }
}
