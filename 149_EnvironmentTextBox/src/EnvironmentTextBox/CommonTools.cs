using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace EnvironmentTextBox
{
    /// <summary>
    ///     Defines utility methods and properties that are useful when manipulating UI or WPF objects.
    /// </summary>
    public static class CommonTools
    {
        #region Methods
        
        /// <summary>Performs a red flash animation to visually draw attention of the user to the indicated UI control</summary>
        /// <param name="control">Dependency Object to be animated</param>
        public static void BlinkError(DependencyObject control)
        {
            // Two discrete steps: the first colour appears at 0.5 s and the second at 1.0 s, so
            // the flash ends after one second.
            var animation = new ColorAnimationUsingKeyFrames
            {
                KeyFrames = new ColorKeyFrameCollection
                {
                    new DiscreteColorKeyFrame((Color)ColorConverter.ConvertFromString(StringTable.ay(1643401925)), KeyTime.FromTimeSpan(System.TimeSpan.FromSeconds(0.5))),
                    new DiscreteColorKeyFrame((Color)ColorConverter.ConvertFromString(StringTable.ay(1643401941)), KeyTime.FromTimeSpan(System.TimeSpan.FromSeconds(1.0)))
                }
            };

            var storyboard = new Storyboard();

            storyboard.Children.Add(animation);
            // The storyboard itself carries the target and property, so the animation inherits
            // them.
            Storyboard.SetTarget(storyboard, control);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath(StringTable.ay(1643401957)));
            storyboard.Begin();
        }
        /// <summary>Finds the root parent of a visual object that is marked as an application window</summary>
        public static FrameworkElement FindRootParent(this DependencyObject child)
        {
            //get the parent item
            if (child == null) return null;
            // Returns the last element visited, which is the tagged window if one is found,
            // otherwise the topmost visual ancestor.
            FrameworkElement t = null;
            DependencyObject o = child;
            while (o != null)
            {
                t = o as FrameworkElement;
                // A visual on the path that is not a FrameworkElement gives null and is passed
                // over.
                if (t != null && t.Tag is string && object.Equals(t.Tag, StringTable.ay(1643401870))) break;

                DependencyObject p = VisualTreeHelper.GetParent(o);
                if (p == null) break;
                o = p;
            }
            return t;
        }
        #region FindVisualParent
        /// <summary>
        ///     Locates the nearest visual ancestor in the visual tree of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of the visual ancestor to locate.</typeparam>
        /// <param name="element">The visual child whose parent to search for.</param>
        public static T FindVisualParent<T>(FrameworkElement element) where T : FrameworkElement

        {
            // Starts from the parent, so the element itself is never returned even when it matches
            // T.
            FrameworkElement parent = (FrameworkElement)VisualTreeHelper.GetParent(element);

            while (parent != null)
            {
                T correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                // The cast requires every ancestor to be a FrameworkElement; null is returned when
                // the root is reached without a match.
                parent = (FrameworkElement)VisualTreeHelper.GetParent(parent);
            }

            return null;
        }
        #endregion

        #endregion
    }
}
