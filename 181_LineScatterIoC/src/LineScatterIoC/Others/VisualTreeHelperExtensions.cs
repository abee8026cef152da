using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LineScatterIoC.Others {
    public static class VisualTreeHelperExtensions {
        /// <summary>
        /// Рекурсивно обходит визуальное дерево и задает всем дочерним элементам
        /// каждого WrapPanel указанный Margin и вертикальное выравнивание по центру
        /// </summary>
        public static void SetWrapPanelChildrenMargin(DependencyObject parent, Thickness margin) {
            if (parent is null) return;

            try {
                // Only the direct children of each WrapPanel are changed, but the walk also
                // recurses into the panel, so nested WrapPanels are covered. Children that already
                // have the margin keep their alignment. An exception stops only the level where it
                // occurs.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++) {
                    var child = VisualTreeHelper.GetChild(parent, i);

                    // Проверяем, является ли дочерний элемент WrapPanel
                    if (child is WrapPanel wrapPanel) {
                        foreach (UIElement element in wrapPanel.Children) {
                            if (element is FrameworkElement fe && fe.Margin != margin) {
                                fe.Margin = margin;
                                fe.VerticalAlignment = VerticalAlignment.Center;
                            }
                        }
                    }

                    // Рекурсивно проходим по дочерним элементам
                    SetWrapPanelChildrenMargin(child, margin);
                }
            } catch (Exception exception) {}
        }
    }
}
