/*
 * Extension helpers that match Revit elements and PickedElement wrappers by element id rather than
 * by object reference, and that turn plan views and filled region types into bindable entities. A
 * list helper given a null list returns false, null or an empty list without searching. None of
 * them changes the list passed in.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TreeAreaOutline.Entities;

namespace TreeAreaOutline.Common
{
    public static class CommonExtensions
    {
        /// <summary>
        /// Null and empty count as the same, so a null list equals an empty one. Once the counts
        /// match, each id must be found in the other list in both directions. Duplicates are not
        /// counted, so ids [a, a, b] and [a, b, b] compare equal.
        /// </summary>
        public static bool AreListsEqualById(this List<Element> list1, List<Element> list2)
        {
            if((list1 == null || list1.Count == 0) && (list2 == null || list2.Count == 0))
            {
                return true;
            }
            if(list1 == null || list1.Count == 0 || list2 == null || list2.Count == 0)
            {
                return false;
            }
            if(list1.Count != list2.Count)
            {
                return false;
            }

            foreach(Element item1 in list1)
            {
                if(!list2.Exists(item2 => item2.Id == item1.Id))
                {
                    return false;
                }
            }
            foreach(var item2 in list2)
            {
                if(!list1.Exists(item1 => item1.Id == item2.Id))
                {
                    return false;
                }
            }
            return true;
        }

        public static PickedElement EnvContainsPickedElement(this List<PickedElement> list, PickedElement element)
        {
            PickedElement result = null;
            if (list != null)
            {
                // Null entries are skipped. When several entries share the id, the first in list
                // order is returned; when none does, the result is null.
                List<PickedElement> resultList = list.Where(x => x != null && x.ElementId == element.ElementId).ToList();
                if (resultList.Any())
                {
                    result = resultList.FirstOrDefault();
                }
            }
            return result;
        }

        public static bool EnvContainsRevitElement(this List<Element> list, Element element)
        {
            bool result = false;
            if (list != null)
            {
                result = list.Where(x => x != null && x.Id == element.Id).Any();
            }
            return result;
        }

        public static bool EnvAssemblyOfThisElementAlreadyInList(this List<PickedElement> list, PickedElement element)
        {
            bool result = false;
            if (list != null)
            {
                Element el = element.Element;
                if (el.AssemblyInstanceId != null)
                {
                    // An element outside any assembly carries InvalidElementId and yields false.
                    // Otherwise any entry whose element sits in the same assembly instance
                    // matches, including this element's own entry if it is already in the list.
                    if(el.AssemblyInstanceId != ElementId.InvalidElementId)
                    {
                        result = list.Where(x => x.Element.AssemblyInstanceId == el.AssemblyInstanceId).Any();
                    }
                }
            }
            return result;
        }

        public static List<PickedElement> EnvElementOfThisAssemblyAlreadyInList(this List<PickedElement> list, PickedElement element)
        {
            List<PickedElement> result = new List<PickedElement>();
            if (list != null)
            {
                // Only an assembly instance has members, so any other element gives an empty
                // result. For each member id, in the order GetMemberIds returns them, the first
                // entry with that id is collected, so the result holds at most one entry per
                // member.
                AssemblyInstance el = element.Element as AssemblyInstance;
                if (el != null)
                {
                    List<ElementId> memberIds = el.GetMemberIds().ToList();
                    if(memberIds != null)
                    {
                        if (memberIds.Any())
                        {
                            foreach (var item in memberIds)
                            {
                                List<PickedElement> elements = list.Where(x => x.ElementId == item).ToList();
                                if (elements.Any())
                                {
                                    result.Add(elements.FirstOrDefault());
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a new list without every entry that has the given id. The input list is left
        /// unchanged, and a null input gives an empty list.
        /// </summary>
        /// <summary>
        /// The plan view as the window lists it: its id, name and the name of its type.
        /// </summary>
        public static EnvRevitView ToRevitViewEntity(this ViewPlan view)
        {
            return new EnvRevitView
            {
                ViewId = view.Id,
                Name = view.Name,
                ViewType = view.Document.GetElement(view.GetTypeId())?.Name ?? string.Empty,
                BaseLevelElevation = view.GenLevel?.Elevation ?? 0
            };
        }

        /// <summary>
        /// The filled region type as the window lists it.
        /// </summary>
        public static EnvRevitType ToRevitTypeEntity(this FilledRegionType type)
        {
            return new EnvRevitType { Id = type.Id, Name = type.Name };
        }

        public static List<PickedElement> EnvRemove(this List<PickedElement> list, PickedElement element)
        {
            List<PickedElement> newList = new List<PickedElement>();
            if (list != null)
            {
                foreach (PickedElement item in list)
                {
                    // Entries are matched by their ElementId property, not by Element. The kept
                    // entries stay in order and are the same objects, not copies.
                    if (item.ElementId != element.ElementId)
                    {
                        newList.Add(item);
                    }
                }
            }
            return newList;
        }
    }
}
