using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace IXDEFEN.RocketUI.Extensions
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Depth-first search over the visual tree. The parent itself is checked too and returns
        /// first if its name matches.
        /// </summary>
        public static T FindDescendant<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            var stack = new System.Collections.Generic.Stack<DependencyObject>();
            stack.Push(parent);
            while (stack.Any())
            {
                var current = stack.Pop();
                if (childName == (current as FrameworkElement)?.Name && current is T match)
                {
                    // The first element with a matching name and type is returned; a match of a
                    // different type is passed over and the search goes on below it.
                    return match;
                }

                var currentCount = VisualTreeHelper.GetChildrenCount(current);
                for (var i = 0; i < currentCount; i++)
                {
                    // Children are pushed in order, so later children are searched before earlier
                    // ones. With duplicate names, the match found is the one in the last subtree.
                    stack.Push(VisualTreeHelper.GetChild(current, i));
                }
            }
            return null;
        }
    }
}
