using System;
using System.Collections.ObjectModel;
using IXDEFEN.Wizards;
using Xunit;

namespace MacDrive.Tests.Wizards
{
    public class NavigatorTests
    {
        /// <summary>
        /// Shown counts Initialize calls, so the test can tell when a page was set up again.
        /// </summary>
        class Page : IPage
        {
            readonly Action<IPageContext> _initialize;
            public Page(Action<IPageContext> initialize = null) { _initialize = initialize; }
            public int Shown;
            public void Initialize(IPageContext context) { Shown++; _initialize?.Invoke(context); }
        }

        [Fact]
        public void NextGoesForwardAndBackReturnsWithThePageSetUpAfresh()
        {
            var second = new Page(c => c.Navigator.Elements.Cancel.Text = "Close");
            var first = new Page(c =>
            {
                c.Navigator.Elements.Next.State = NavigationElementState.Enabled;
                // The handler is attached on every Initialize. Later the test checks that only the
                // latest one fires.
                c.Navigator.Elements.Next.Invoked += (s, e) => c.Navigator.NavigateTo(second, NavigateOptions.ClickForward);
            });
            var pages = new ObservableCollection<IPage> { first };
            var navigator = new Navigator(pages);
            navigator.Start();
            Assert.False(navigator.Elements.Back.IsVisible);

            navigator.Elements.Next.Invoke();
            Assert.Same(second, navigator.CurrentPage);
            Assert.True(navigator.Elements.Back.IsEnabled);
            Assert.False(navigator.Elements.Next.IsVisible);
            // The second page renamed Cancel. Going back restores the default text.
            Assert.Equal("Close", navigator.Elements.Cancel.Text);

            navigator.Elements.Back.Invoke();
            Assert.Equal(new IPage[] { first }, pages);
            // The page was initialized once at Start and once more on returning.
            Assert.Equal(2, first.Shown);
            Assert.Equal("Cancel", navigator.Elements.Cancel.Text);

            // The handler from the first showing was dropped, so Next adds the second page once.
            navigator.Elements.Next.Invoke();
            Assert.Equal(new IPage[] { first, second }, pages);
        }

        [Fact]
        public void FinishAndCancelCloseUnlessClaimedCancelledOrUnavailable()
        {
            int closed = 0, claimed = 0;
            var navigator = new Navigator(new ObservableCollection<IPage> { new Page() });
            navigator.CloseRequested += (s, e) => closed++;
            navigator.Start();

            // Finish is not enabled by default, so invoking it does not close. Cancel does close.
            navigator.Elements.Finish.Invoke();
            Assert.Equal(0, closed);
            navigator.Elements.Cancel.Invoke();
            Assert.Equal(1, closed);

            navigator.Elements.Finish.State = NavigationElementState.Enabled;
            // Finish is cancelled in Invoking, and Cancel now has an Invoked handler, so neither
            // raises CloseRequested.
            navigator.Elements.Finish.Invoking += (s, e) => e.Cancel = true;
            navigator.Elements.Finish.Invoke();
            navigator.Elements.Cancel.Invoked += (s, e) => claimed++;
            navigator.Elements.Cancel.Invoke();
            navigator.Elements.Next.State = NavigationElementState.Activated;
            navigator.Elements.Next.Invoked += (s, e) => claimed++;
            navigator.Elements.Next.Invoke();
            Assert.Equal(1, closed);
            Assert.Equal(1, claimed);
        }

        [Fact]
        public void ReplaceSelfAndNewNavigationRewriteThePages()
        {
            Page a = new Page(), b = new Page(), c = new Page(), d = new Page();
            var pages = new ObservableCollection<IPage> { a };
            var navigator = new Navigator(pages);
            navigator.Start();

            navigator.NavigateTo(b, NavigateOptions.None);
            // ReplaceSelf swaps b for c instead of adding after it, so history is a, c.
            navigator.NavigateTo(c, NavigateOptions.ReplaceSelf);
            Assert.Equal(new IPage[] { a, c }, pages);
            Assert.True(navigator.Elements.Back.IsEnabled);

            // NewNavigation drops the history, so d is the only page and Back is hidden.
            navigator.NavigateTo(d, NavigateOptions.NewNavigation);
            Assert.Equal(new IPage[] { d }, pages);
            Assert.False(navigator.Elements.Back.IsVisible);
            Assert.Equal(1, d.Shown);
        }
    }
}
