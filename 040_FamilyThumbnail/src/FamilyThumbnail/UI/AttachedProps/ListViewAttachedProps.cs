/*
 * Binds a ListView's multi-selection to a view-model list through the attached SelectedValues
 * property. Setting that property creates a SelectedItemsBinder, which is kept in a private
 * attached property on the same ListView. The binder copies the list into SelectedItems, then
 * keeps both sides in step. Selection changes update the list, and if the list raises
 * collection-change notifications, its changes update the selection. A new list unbinds the old
 * binder first, and null removes it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FamilyThumbnail.UI.AttachedProps
{
    public class ListViewExtensions
    {
        /// <summary>
        /// Holds each ListView's current binder so its event handlers can be detached when the
        /// bound list changes.
        /// </summary>
        private static readonly DependencyProperty SelectedValueBinderProperty =
            DependencyProperty.RegisterAttached("SelectedValueBinder", typeof(SelectedItemsBinder), typeof(ListViewExtensions));

        public static readonly DependencyProperty SelectedValuesProperty =
            DependencyProperty.RegisterAttached("SelectedValues", typeof(IList), typeof(ListViewExtensions),
            new FrameworkPropertyMetadata(null, SelectedValuesChanged));

        private static SelectedItemsBinder GetSelectedValueBinder(DependencyObject obj)
        {
            return (SelectedItemsBinder)obj.GetValue(SelectedValueBinderProperty);
        }

        private static void SetSelectedValueBinder(DependencyObject obj, SelectedItemsBinder value)
        {
            obj.SetValue(SelectedValueBinderProperty, value);
        }

        /// <summary>
        /// The old binder is unbound first so two binders never handle the same ListView. d is cast
        /// to ListView, so attaching this to another Selector type throws InvalidCastException.
        /// </summary>
        private static void SelectedValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SelectedItemsBinder currentSelectedValueBinder = GetSelectedValueBinder(d);
            if (currentSelectedValueBinder is not null)
            {
                currentSelectedValueBinder.UnBind();
            }

            if (e.NewValue is null)
            {
                d.ClearValue(SelectedValueBinderProperty);
                return;
            }

            SetSelectedValueBinder(d, new SelectedItemsBinder((ListView)d, (IList)e.NewValue));

            GetSelectedValueBinder(d).Bind();
        }

        /// <summary>
        /// The accessors accept any Selector, but the change callback needs a ListView.
        /// </summary>
        public static void SetSelectedValues(Selector elementName, IEnumerable value)
        {
            elementName.SetValue(SelectedValuesProperty, value);
        }

        public static IEnumerable GetSelectedValues(Selector elementName)
        {
            IEnumerable list = (IEnumerable)elementName.GetValue(SelectedValuesProperty);
            return list;
        }
    }

    public class SelectedItemsBinder
    {
        private readonly IList _selectedValues;
        private readonly ListView _listView;

        /// <summary>
        /// Copies the list into the selection once. Events are attached only when Bind is called.
        /// </summary>
        public SelectedItemsBinder(ListView listView, IList collection)
        {
            _listView = listView;
            _selectedValues = collection;
            _listView.SelectedItems.Clear();

            foreach (object value in _selectedValues)
            {
                _listView.SelectedItems.Add(value);
            }
        }

        /// <summary>
        /// On Reset the selection is rebuilt by comparison. The loop walks backwards so that
        /// RemoveAt does not shift items it has yet to visit. For example, with A, B and C selected
        /// and the list now holding B and D, it removes C and A and then adds D.
        /// </summary>
        private void UpdateTargetList(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                for (int i = _listView.SelectedItems.Count - 1; i >= 0; i--)
                {
                    if (!_selectedValues.Contains(_listView.SelectedItems[i]))
                    {
                        _listView.SelectedItems.RemoveAt(i);
                    }
                }

                foreach (object value in _selectedValues)
                {
                    if (!_listView.SelectedItems.Contains(value))
                    {
                        _listView.SelectedItems.Add(value);
                    }
                }

                return;
            }

            // NewItems and OldItems can be null for some actions, and the empty array keeps the
            // loops harmless. The Contains checks on both sides stop echo loops. A change made
            // here raises the other side's event, and that handler finds the item already present.
            foreach (object addedItem in e.NewItems ?? new object[] { })
            {
                if (!_listView.SelectedItems.Contains(addedItem))
                {
                    _listView.SelectedItems.Add(addedItem);
                }
            }

            foreach (object? removedItem in e.OldItems ?? new object[] { })
            {
                _listView.SelectedItems.Remove(removedItem);
            }
        }

        /// <summary>
        /// Mirrors the ListView's added and removed items into the bound list, skipping items it
        /// already holds.
        /// </summary>
        private void UpdateTargetList(object sender, SelectionChangedEventArgs e)
        {
            foreach (object addedItem in e.AddedItems ?? new object[] { })
            {
                if (!_selectedValues.Contains(addedItem))
                {
                    _selectedValues.Add(addedItem);
                }
            }

            foreach (object? removedItem in e.RemovedItems ?? new object[] { })
            {
                _selectedValues.Remove(removedItem);
            }
        }

        /// <summary>
        /// Call after construction. The list side is hooked only when it implements
        /// INotifyCollectionChanged, otherwise sync runs one way, from the ListView to the list.
        /// </summary>
        public void Bind()
        {
            _listView.SelectionChanged += UpdateTargetList;
            if (_selectedValues is INotifyCollectionChanged notifier)
            {
                notifier.CollectionChanged += UpdateTargetList;
            }
        }

        /// <summary>
        /// Null checks let this run on a partly built binder.
        /// </summary>
        public void UnBind()
        {
            if (_listView is not null)
            {
                _listView.SelectionChanged -= UpdateTargetList;
            }

            if (_selectedValues is not null && _selectedValues is INotifyCollectionChanged notifier)
            {
                notifier.CollectionChanged -= UpdateTargetList;
            }
        }
    }
}
