using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

// ReSharper disable InconsistentNaming

namespace ImportList.Common
{
    /// <summary>
    /// Низкоуровневый класс дополнительных действий для поиска визуальных потомков и родителей в WPF.
    /// </summary>
    public static class VisualTreeHelperExtensions
    {
        /// <summary>
        /// Метод возвращает элемент исходя из указанного типа, 
        /// который существует в той же визуальной иерархии, что и предоставленный DependencyObject, 
        /// и является указанного типа. Метод будет проходить по цепочке родителей.
        /// </summary>
        /// <typeparam name="T">Тип запрашиваемого элемента</typeparam>
        /// <param name="child">Дочерний визуальный объект</param>
        /// <returns>Родительский визуальный объект</returns>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            // The search begins at the parent, so the child itself is never returned even when it
            // is already of type T. Reaching the root without a match returns null.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            switch (parentObject)
            {
                case null:
                    return null;
                case T t:
                    return t;
                default:
                    return parentObject.FindParent<T>(); // use recursion to proceed with next level
            }
        }

        /// <summary>
        /// Метод возвращает элемент исходя из указанного типа, 
        /// который существует в той же визуальной иерархии, что и предоставленный DependencyObject, 
        /// и является указанного типа. Метод будет проходить по цепочке родителей.
        /// </summary>
        /// <typeparam name="T">Тип запрашиваемого элемента</typeparam>
        /// <param name="child">Дочерний визуальный объект</param>
        /// <returns>Родительский визуальный объект</returns>
        public static T FindParentNotVisual<T>(this FrameworkElement child) where T : DependencyObject
        {
            // This walks the logical Parent chain, not the visual tree. It stops with null at the
            // first parent that is not a FrameworkElement, even if a T exists further up.
            return child.Parent is not FrameworkElement parentObject
                ? null
                : parentObject is T p ? p : parentObject.FindParentNotVisual<T>();
        }

        /// <summary>
        /// Метод возвращает элемент исходя из указанного типа и имени, 
        /// который существует в той же визуальной иерархии, что и предоставленный DependencyObject, 
        /// и является указанного типа и указанного имени. Метод будет проходить по цепочке потомков.
        /// </summary>
        /// <typeparam name="T">Тип запрашиваемого элемента</typeparam>
        /// <param name="parent">Родительский визуальный объект</param>
        /// <param name="childName">Имя запрашиваемого элемента</param>
        /// <returns>Дочерний визуальный объект</returns>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null) return null;

            // Depth-first search in child order. The first match wins, so a matching element deep
            // inside an earlier child is found before a shallower one in a later child.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject dependencyObject = VisualTreeHelper.GetChild(parent, i);

                // If the child is of the requested type and name
                if (dependencyObject is T && ((FrameworkElement)dependencyObject).Name == childName)
                {
                    return (T)dependencyObject;
                }

                // Recursively drill down the tree
                T foundChild = dependencyObject.FindChild<T>(childName);

                // If the child is found, break so we do not overwrite the found child. 
                if (foundChild != null)
                {
                    return foundChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Метод возвращает элемент исходя из указанного типа и имени, 
        /// который существует в той же визуальной иерархии, что и предоставленный DependencyObject, 
        /// и является указанного типа и указанного имени. Метод будет проходить по цепочке потомков.
        /// </summary>
        /// <typeparam name="T">Тип запрашиваемого элемента</typeparam>
        /// <param name="parent">Родительский визуальный объект</param>
        /// <returns>Дочерний визуальный объект</returns>
        public static T FindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            // Like the named overload, but it returns the first descendant of type T in
            // depth-first order. The starting object itself is never considered.
            if (parent == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject dependencyObject = VisualTreeHelper.GetChild(parent, i);

                if (dependencyObject is T)
                {
                    return (T)dependencyObject;
                }

                T foundChild = dependencyObject.FindChild<T>();

                if (foundChild != null)
                {
                    return foundChild;
                }
            }

            return null;
        }

        /// <summary>
        /// Возвращает все визуально дочерние объекты указанного типа
        /// для указанного родительского визуального элемента.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемых визуально дочерних объектов.</typeparam>
        /// <param name="parent">Родительский визуальный элемент.</param>
        /// <returns>Все визуально дочерние объекты указанного типа.</returns>
        public static List<T> GetVisualChildCollection<T>(this object parent) where T : Visual
        {
            // The result is empty when nothing matches. Duplicates cannot occur because each
            // visual child is visited once.
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// Метод возвращает все визуально дочерние объекты указанного типа
        /// для указанного родительского визуального элемента.
        /// </summary>
        /// <typeparam name="T">Тип возвращаемых визуально дочерних объектов.</typeparam>
        /// <param name="parent">Родительский визуальный элемент.</param>
        /// <param name="visualCollection">Все визуально дочерние объекты указанного типа.</param>
        private static void GetVisualChildCollection<T>(DependencyObject parent, ICollection<T> visualCollection)
            where T : Visual
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A matching child is collected but not descended into. A T nested inside another
                // T is therefore not included.
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        /// <summary>
        /// Метод для получения DataGridColumnHeader из ячейки ячейки
        /// </summary>
        /// <param name="column">Объект столбца.</param>
        /// <param name="reference">Объект определенного столбца.</param>
        /// <returns>DataGridColumnHeader cell.</returns>
        public static DataGridColumnHeader GetHeader(this DataGridColumn column, DependencyObject reference)
        {
            // Headers are matched to the column by reference. The first header found depth-first
            // under the reference element is returned, or null if none is found.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(reference); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(reference, i);

                if (child is DataGridColumnHeader columnChild && columnChild.Column == column)
                {
                    return columnChild;
                }

                DataGridColumnHeader childItem = GetHeader(column, child);
                if (childItem != null)
                {
                    return childItem;
                }
            }

            return null;
        }
    }
}
