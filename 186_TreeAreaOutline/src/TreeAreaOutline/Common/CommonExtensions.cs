/*
 * Extension helpers for lists of Revit elements and PickedElement entries that compare, search and
 * remove by element id or assembly id rather than by object reference. Each helper treats a null
 * list as empty.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using TreeAreaOutline.Entities;
using System;

namespace TreeAreaOutline.Common
{
    public static class CommonExtensions
    {
        /// <summary>
        /// Null and empty lists count as equal to each other. Otherwise the counts must match and
        /// every id must appear in the other list, checked in both directions. Duplicates are not
        /// counted, so [A, A, B] and [A, B, B] compare equal.
        /// </summary>
        public static bool AreListsEqualById(this List<Element> list1, List<Element> list2)
        {
            bool result;

            if ((list1 == null || list1.Count == 0) && (list2 == null || list2.Count == 0))
            {
                result = true;
            }
            else if (list1 == null || list1.Count == 0 || list2 == null || list2.Count == 0)
            {
                result = false;
            }
            else if (list1.Count != list2.Count)
            {
                result = false;
            }
            else
            {
                foreach (Element item in list1)
                {
                    if (list2.Exists((Element x) => x.Id == item.Id) == false)
                    {
                        return false;
                    }
                }

                foreach (Element item in list2)
                {
                    if (list1.Exists((Element x) => x.Id == item.Id) == false)
                    {
                        return false;
                    }
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Matches by id, so a different Element object with the same id still counts as contained.
        /// </summary>
        public static bool EnvContainsRevitElement(this List<Element> list, Element element)
        {
            bool flag = false;
            if (list != null)
            {
                flag = list
                    .Where((Element x) => x.Id == element.Id)
                    .Any();
            }
            return flag;
        }

        /// <summary>
        /// True when the element belongs to an assembly and some entry shares that assembly
        /// instance id; an element outside any assembly gives false.
        /// </summary>
        public static bool EnvAssemblyOfThisElementAlreadyInList(this List<PickedElement> list, PickedElement element)
        {
            bool flag = false;

            if (list != null)
            {
                Element elem = element.Element;

                if (elem.AssemblyInstanceId != null)
                {
                    if (elem.AssemblyInstanceId != ElementId.InvalidElementId)
                    {
                        flag = list
                            .Where((PickedElement x) => x.Element.AssemblyInstanceId == elem.AssemblyInstanceId)
                            .Any();
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Returns a new list without the entries whose ElementId equals the given one, leaving the
        /// input list unchanged.
        /// </summary>
        public static List<PickedElement> EnvRemove(this List<PickedElement> list, PickedElement element)
        {
            List<PickedElement> list2 = new List<PickedElement>();

            if (list != null)
            {
                foreach (PickedElement item in list)
                {
                    if (item.ElementId != element.ElementId)
                    {
                        list2.Add(item);
                    }
                }
            }

            return list2;
        }
    }
}
