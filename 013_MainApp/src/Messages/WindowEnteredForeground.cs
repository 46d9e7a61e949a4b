/*
 * Message carrying the window that has come to the foreground.
 */
using System.Windows;

namespace MainApp.Messages
{
	internal class WindowEnteredForeground
	{
		public WindowEnteredForeground(Window window)
		{
			Window = window;
		}

		public Window Window { get; }
	}
}
