using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PlantingFamilyManager.Common
{
	public static partial class VisualTreeHelperExtensions
	{
		/// <summary>
		/// Walks up the visual tree and returns the nearest ancestor of type T, or null when the
		/// root is reached without a match. The start element itself is never tested.
		/// </summary>
		public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
		{
			//get parent item
			var parentObject = VisualTreeHelper.GetParent(child);

			//we've reached the end of the tree
			if (parentObject == null) return null;

			//check if the parent matches the type we're looking for
			var parent = parentObject as T;

			if (parent != null)
			{
				return parent;
			}
			else
			{
				//use recursion to proceed with next level
				return FindParent<T>(parentObject);
			}
		}

		/// <summary>
		/// Walks the logical Parent chain instead of the visual tree, so it also works for elements
		/// that are not yet in a visual tree. The climb stops at the first parent that is not a
		/// FrameworkElement.
		/// </summary>
		public static T FindParentNotVisual<T>(this FrameworkElement child) where T : DependencyObject
		{
			//get parent item
			var parentObject = child.Parent as FrameworkElement;

			//we've reached the end of the tree
			if (parentObject == null) return null;

			//check if the parent matches the type we're looking for
			var parent = parentObject as T;

			if (parent != null)
			{
				return parent;
			}
			else
			{
				//use recursion to proceed with next level
				return FindParentNotVisual<T>(parentObject);
			}
		}

		/// <summary>
		/// Depth-first search for a descendant of type T with the given Name; the first match in
		/// child order wins. The cast to FrameworkElement assumes every T found here is a
		/// FrameworkElement.
		/// </summary>
		public static T FindChild<T>(this DependencyObject parent, string childName)
		   where T : DependencyObject
		{
			// Confirm parent is valid. 
			if (parent == null) return null;

			T foundChild = null;

			// A null parent returns null; a parent with no children returns null without entering
			// the loop.
			int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childrenCount; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				// If the child is of the requested type and has the requested name
				if (child is T && ((FrameworkElement)child).Name == childName)
				{
					// child element found.
					foundChild = (T)child;
					break;
				}

				// recursively drill down the tree
				foundChild = FindChild<T>(child, childName);

				// If the child is found, break so we do not overwrite the found child. 
				if (foundChild != null) break;
			}

			return foundChild;
		}

		/// <summary>
		/// Depth-first search for the first descendant of type T, whatever its name. A matching
		/// child is returned without searching below it.
		/// </summary>
		public static T FindChild<T>(this DependencyObject parent)
		   where T : DependencyObject
		{
			// Confirm parent is valid. 
			if (parent == null) return null;

			T foundChild = null;

			int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childrenCount; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				// If the child is not of the request child type child
				T childType = child as T;
				if (childType == null)
				{
					// recursively drill down the tree
					foundChild = FindChild<T>(child);

					// If the child is found, break so we do not overwrite the found child. 
					if (foundChild != null) break;
				}
				else
				{
					// child element found.
					foundChild = (T)child;
					break;
				}
			}

			return foundChild;
		}

		/// <summary>
		/// An object that is not a DependencyObject is passed on as null. An empty list is returned
		/// when nothing matches.
		/// </summary>
		public static List<T> GetVisualChildCollection<T>(object parent) where T : Visual
		{
			var visualCollection = new List<T>();
			GetVisualChildCollection(parent as DependencyObject, visualCollection);
			return visualCollection;
		}

		/// <summary>
		/// Recursively finds the header whose Column is the given column; null if the column has no
		/// generated header under reference.
		/// </summary>
		public static DataGridColumnHeader GetHeader(DataGridColumn column, DependencyObject reference)
		{
			DataGridColumnHeader header;
			// The child count is read again on each pass, so a tree that changes during the search
			// is followed as it is.
			for (var i = 0; i < VisualTreeHelper.GetChildrenCount(reference); i++)
			{
				var child = VisualTreeHelper.GetChild(reference, i);
				if ((header = child as DataGridColumnHeader) != null && header.Column == column)
				{
					return header;
				}

				header = GetHeader(column, child);
				if (header != null)
				{
					return header;
				}
			}

			return null;
		}

		/// <summary>
		/// Climbs the visual tree until an element carries the marker Tag string. If no such
		/// element exists, the last FrameworkElement met is returned, or null when the topmost
		/// ancestor is not one.
		/// </summary>
		public static FrameworkElement FindRootParent(this DependencyObject child)
		{
			if (child == null) { return null; }

			//get parent item
			FrameworkElement parentObject = null;
			while (child != null)
			{
				parentObject = child as FrameworkElement;

				// check if parent object is main win.
				if ((parentObject != null && parentObject.Tag is string && object.Equals((string) parentObject.Tag, StringTable.jc(521925918))))
					break;

				DependencyObject containingParent = VisualTreeHelper.GetParent(child);
				// Stop at the top of the tree and keep the last element checked as the result.
				if (containingParent == null) { break; }
				child = containingParent;
			}

			return parentObject;
		}
	}
}
