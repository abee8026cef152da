using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ColorAnalyseCommonSchemas.App.Views
{
    /// <summary>
    /// Кастомизированный TextBlock для отрисовки текст с теги-вставками, например картинками.
    /// </summary>
    internal sealed class InlineTextBlock : TextBlock
    {
        /// <summary>
        /// DependencyProperty inlines.
        /// </summary>
        public static readonly DependencyProperty InlineListProperty = DependencyProperty.Register(
            "InlineList", typeof(ObservableCollection<Inline>), typeof(InlineTextBlock),
            new UIPropertyMetadata(null, ClearInlines));
        /// <summary>
        /// Основной метод переопределения inline.
        /// </summary>
        public ObservableCollection<Inline> InlineList
        {
            get { return (ObservableCollection<Inline>)GetValue(InlineListProperty); }
            set { this.SetValue(InlineListProperty, value); }
        }
        /// <summary>
        /// Очищает старые inline и присваивает новые.
        /// </summary>
        private static void ClearInlines(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            InlineTextBlock textBlock = (InlineTextBlock)obj;
            // Clears first so the new collection replaces the old inlines rather than being
            // appended to them.
            textBlock.Inlines.Clear();
            if (args.NewValue != null)
            {
                textBlock.Inlines.AddRange((ObservableCollection<Inline>)args.NewValue);
            }
        }
    }
}
