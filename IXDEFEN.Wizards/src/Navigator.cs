using System;
using System.Collections.Generic;
using Caliburn.Micro;

namespace IXDEFEN.Wizards
{
	/// <summary>
	/// Walks a wizard's pages. The last page is the current one and those before it are the way
	/// back. Each navigation resets the elements (texts, states, handlers) before the page's
	/// Initialize sets its own, and the page is shown once initialized.
	/// </summary>
	public class Navigator : PropertyChangedBase, IPageContext
	{
		private readonly IList<IPage> _pages;

		public Navigator(IList<IPage> pages)
		{
			_pages = pages;
			Elements = new NavigationElements(this);
		}

		/// <summary>
		/// Raised by Finish or Cancel when no page claims them: the wizard's host closes it.
		/// </summary>
		public event EventHandler CloseRequested;

		public NavigationElements Elements { get; }

		public IPage CurrentPage => _pages.Count > 0 ? _pages[_pages.Count - 1] : null;

		Navigator IPageContext.Navigator => this;

		public void Start()
		{
			ShowCurrentPage();
		}

		public void NavigateTo(IPage page, NavigateOptions options)
		{
			switch (options)
			{
				case NavigateOptions.ReplaceSelf:
					_pages[_pages.Count - 1] = page;
					break;

				case NavigateOptions.NewNavigation:
					_pages.Clear();
					_pages.Add(page);
					break;

				default:
					_pages.Add(page);
					break;
			}

			ShowCurrentPage();
		}

		internal void GoBack()
		{
			if (_pages.Count < 2)
				return;

			_pages.RemoveAt(_pages.Count - 1);
			ShowCurrentPage();
		}

		internal void Close()
		{
			CloseRequested?.Invoke(this, EventArgs.Empty);
		}

		private void ShowCurrentPage()
		{
			Elements.Back.Reset("Back", _pages.Count > 1 ? NavigationElementState.Enabled : NavigationElementState.Hidden);
			Elements.Next.Reset("Next", NavigationElementState.Hidden);
			Elements.Finish.Reset("Finish", NavigationElementState.Hidden);
			Elements.Cancel.Reset("Cancel", NavigationElementState.Enabled);

			CurrentPage?.Initialize(this);
			NotifyOfPropertyChange(nameof(CurrentPage));
		}
	}
}
