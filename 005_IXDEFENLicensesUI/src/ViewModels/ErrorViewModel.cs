/*
 * Error page that shows a given title and an exception's message. Initialize disables Back, Next
 * and Finish and leaves only Cancel enabled, relabelled with the close command text.
 */
using System;
using System.Linq;
using IXDEFEN.Wizards;

namespace IXDEFEN.Licenses.UI.ViewModels
{
	class ErrorViewModel : IPage
	{
		public ErrorViewModel( string title, Exception exception )
		{
			exception = Unwrap( exception );

			Title = title;
			Content = exception.Message;
		}

		/// <summary>
		/// An AggregateException with exactly one inner exception is replaced by that inner one.
		/// With zero or several inner exceptions, the aggregate itself is kept, so its own message
		/// is shown.
		/// </summary>
		private Exception Unwrap( Exception exception )
		{
			if( exception is AggregateException aggregateException && aggregateException.InnerExceptions.Count == 1 )
			{
				return aggregateException.InnerExceptions.First();
			}

			return exception;
		}

		public string Title { get; }
		public string Content { get; }

		public void Initialize( IPageContext context )
		{
			context.Navigator.Elements.Back.State = NavigationElementState.Disabled;
			context.Navigator.Elements.Next.State = NavigationElementState.Disabled;
			context.Navigator.Elements.Finish.State = NavigationElementState.Disabled;
			context.Navigator.Elements.Cancel.State = NavigationElementState.Enabled;
			context.Navigator.Elements.Cancel.Text = Properties.Resources.CloseCommand;
		}
	}
}
