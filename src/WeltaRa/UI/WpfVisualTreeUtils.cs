using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WeltaRa.UI
{
   public class WpfVisualTreeUtils
    {
        /// <summary>
        /// Walks up the visual tree and returns the nearest ancestor of type T, excluding the child
        /// itself, or null at the root.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;

            if (parent != null)
            {
                return parent;
            }

            // Recursion depth equals the distance to the match or the root.
            return FindParent<T>(parentObject);
        } 

    }
}
