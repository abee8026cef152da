/*
 * A WPF TextBlock whose inline content comes from a collection of Inline elements assigned to the
 * InlineList dependency property, which makes that content bindable.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace InlineTextBlocks
{
    internal sealed class InlineListTextBlock : TextBlock
    {
        public static readonly DependencyProperty InlineListProperty = DependencyProperty.Register(StringResources.aex(-203463510), typeof(ObservableCollection<Inline>), typeof(InlineListTextBlock), new UIPropertyMetadata(null, new PropertyChangedCallback(OnInlineListChanged)));

        public InlineListTextBlock()
        {
        }

        public ObservableCollection<Inline> InlineList
        {
            get
            {
                return (ObservableCollection<Inline>)GetValue(InlineListProperty);
            }
            set
            {
                SetValue(InlineListProperty, value);
            }
        }

        /// <summary>
        /// Runs only when the collection itself is replaced, not when items are added to or removed
        /// from it. The old inlines are cleared first, and a null collection leaves the block
        /// empty.
        /// </summary>
        private static void OnInlineListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            InlineListTextBlock textBlock = (InlineListTextBlock)d;
            textBlock.Inlines.Clear();
            if (e.NewValue != null)
            {
                textBlock.Inlines.AddRange((ObservableCollection<Inline>)e.NewValue);
            }
        }
    }
}
