using System;
using System.ComponentModel;
using Caliburn.Micro;

namespace IXDEFEN.Wizards
{
	/// <summary>
	/// One of the wizard's buttons. A page that handles Invoked claims the element; one that
	/// nothing handles does the navigator's own step. Invoking can cancel both.
	/// </summary>
	public class NavigationElement : PropertyChangedBase
	{
		private readonly Action _defaultAction;
		private NavigationElementState _state;
		private string _text;

		internal NavigationElement(Action defaultAction)
		{
			_defaultAction = defaultAction;
		}

		public event CancelEventHandler Invoking;

		public event EventHandler Invoked;

		public NavigationElementState State
		{
			get { return _state; }
			set
			{
				// IsEnabled and IsVisible follow State, so they are announced only when State
				// really changes.
				if (Set(ref _state, value))
				{
					NotifyOfPropertyChange(nameof(IsEnabled));
					NotifyOfPropertyChange(nameof(IsVisible));
				}
			}
		}

		public string Text
		{
			get { return _text; }
			set { Set(ref _text, value); }
		}

		public bool IsEnabled => State == NavigationElementState.Enabled || State == NavigationElementState.Visible;

		public bool IsVisible => State != NavigationElementState.Hidden;

		public void Invoke()
		{
			// A disabled element ignores Invoke, so neither event fires.
			if (!IsEnabled)
				return;

			CancelEventArgs args = new CancelEventArgs();
			Invoking?.Invoke(this, args);
			if (args.Cancel)
				return;

			// The copy keeps a handler removed meanwhile from nulling the event between the check
			// and the call. Any Invoked handler replaces the default action entirely.
			EventHandler invoked = Invoked;
			if (invoked != null)
				invoked(this, EventArgs.Empty);
			else
				_defaultAction?.Invoke();
		}

		internal void Reset(string text, NavigationElementState state)
		{
			// This drops the previous page's handlers before the new page attaches its own.
			Invoking = null;
			Invoked = null;
			Text = text;
			State = state;
		}
	}
}
