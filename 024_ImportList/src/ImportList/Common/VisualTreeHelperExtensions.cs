using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ImportList.Common;

public static partial class VisualTreeHelperExtensions
{
    //Сразу смотрим визуальные родительские элементы
    public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
    {
        // Walks only the visual tree and returns the nearest ancestor of type T, or null at the
        // root.
        var parentObject = VisualTreeHelper.GetParent(child);
        if (parentObject == null)
            return null;

        if (parentObject is T tParent)
            return tParent;

        return parentObject.FindParent<T>();
    }

    //проверка и для обычных(не визуальных) уэлементов
    public static T FindParentNotVisual<T>(this FrameworkElement child) where T : DependencyObject
    {
        // Follows the logical Parent chain instead. The walk stops at the first parent that is not
        // a FrameworkElement, even when a T lies further up.
        var parentObject = child.Parent as FrameworkElement;
        if (parentObject == null)
            return null;

        if (parentObject is T tParent)
            return tParent;

        return parentObject.FindParentNotVisual<T>();
    }

    // метод поиска дочернего элемента по имени (XAML name)
    public static T FindChild<T>(this DependencyObject parent, string childName)
       where T : DependencyObject
    {
        // проверяем кто к нам попал
        if (parent == null) return null;

        // переменная которая хранит найденный эелемент
        T foundChild = null;

        // перебираем дочерние элементы (визуальное дерево), для этого надо знать, сколько дочер. элем. и получить очередной дочер. объект
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            // Depth-first search, so a match deep in an earlier child wins over a shallower match
            // in a later sibling.
            var child = VisualTreeHelper.GetChild(parent, i);

            // если child соответствует типу который мы ищем и его имя = заданному имени
            if (child != null && child is T && ((FrameworkElement)child).Name == childName)
            {
                // The cast assumes every T found here is a FrameworkElement. A T that is not one
                // throws an InvalidCastException instead of being skipped.
                foundChild = (T)child; // если нашли то результат - это найд дочерний элемент
                break;
            }
            else
            {
                // проверка что есть дочерние элементы, рекурсия , если дочерних нет 
                var childOfChild = child.FindChild<T>(childName);
                if (childOfChild != null)
                {
                    foundChild = childOfChild;
                    break;
                }
            }
        }
        return foundChild;
    }

    public static T FindChild<T>(this DependencyObject parent)
    where T : DependencyObject
    {
        // проверяем кто к нам попал
        if (parent == null) return null;

        // переменная которая хранит найденный эелемент
        T foundChild = null;

        // перебираем дочерние элементы (визуальное дерево), для этого надо знать, сколько дочер. элем. и получить очередной дочер. объект
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            // Same depth-first order as the named overload, but it returns the first descendant of
            // type T whatever its name.
            var child = VisualTreeHelper.GetChild(parent, i);

            // если child соответствует типу который мы ищем
            if (child != null && child is T)
            {
                foundChild = (T)child; // если нашли то результат - это найд дочерний элемент
                break;
            }
            else
            {
                // проверка что есть дочерние элементы, рекурсия , если дочерних нет 
                var childOfChild = child.FindChild<T>();
                if (childOfChild != null)
                {
                    foundChild = childOfChild;
                    break;
                }
            }
        }
        return foundChild;
    }

    /// <summary>
    /// A parent that is not a DependencyObject is passed on as null. The list is filled by the
    /// overload that takes the collection.
    /// </summary>
    public static System.Collections.Generic.List<T> GetVisualChildCollection<T>(object parent) where T : Visual
    {
        System.Collections.Generic.List<T> visualCollection = new System.Collections.Generic.List<T>();
        GetVisualChildCollection(parent as DependencyObject, visualCollection);
        return visualCollection;
    }

    public static DataGridColumnHeader GetHeader(DataGridColumn column, DependencyObject reference)
    {
        DataGridColumnHeader header;
        // Searches the whole subtree under reference depth-first, returning the first header bound
        // to column, or null.
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(reference); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(reference, i);
            if (child is DataGridColumnHeader columnHeader && columnHeader.Column == column)
                return columnHeader;

            header = GetHeader(column, child) ;
            if (header != null)
                return header;
        }
        return null;
    }

}
