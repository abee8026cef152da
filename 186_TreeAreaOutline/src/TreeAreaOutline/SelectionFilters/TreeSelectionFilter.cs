/*
 * Decides which elements Revit lets the user pick during an interactive selection, and accepts
 * whole elements only, since AllowReference rejects every reference. A filter built for
 * PickFillRegions accepts FilledRegions that carry extensible-storage data under the
 * FilledRegionStorage schema GUID. For any other request it relies on the shared
 * GlobalSettings.SelectOnTabMode, which AllowElement both reads and rewrites, so the result for
 * one element can change the rule applied to the next. In Elements mode it accepts generic-model
 * DirectShapes inside all-DirectShape assemblies. In Assemblies mode it accepts such assemblies
 * themselves, plus DirectShapes outside them. Any exception while checking yields false.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Selection;
using ApplicationHandlers = TreeAreaOutline.Handlers.ApplicationHandlers;
using TreeAreaOutline.Settings;
using TreeAreaOutline.StorageUtils;

namespace TreeAreaOutline.SelectionFilters
{
    public class TreeSelectionFilter: ISelectionFilter
    {
        /// <summary>
        /// Fixed at construction: true only for the PickFillRegions request; every other request id
        /// leaves it false.
        /// </summary>
        readonly bool _isSelectOnTabMode = false;
        public TreeSelectionFilter(ApplicationHandlers.RequestId request)
        {
            switch (request)
            {
                case ApplicationHandlers.RequestId.PickFillRegions:
                    _isSelectOnTabMode = true;
                    break;
            }
        }
        public bool AllowElement(Element elem)
        {
            try
            {
                if (elem != null)
                {
                    if (_isSelectOnTabMode)
                    {
                        // Compares the exact runtime class name rather than using an is test; the
                        // DirectShape checks below use the same pattern.
                        if (elem.GetType().Name == nameof(FilledRegion))
                        {
                            // Set before the storage check, so testing any FilledRegion switches
                            // the shared mode to Elements for later filters, whether or not this
                            // element is accepted.
                            GlobalSettings.SelectOnTabMode = ApplicationHandlers.SelectOnTabMode.Elements;
                            // Passes only when the element holds an entity of the schema
                            // identified by this GUID.
                            ElementFilter filter = new ExtensibleStorageFilter(FilledRegionStorage.GetStorageGuid());
                            if (filter.PassesFilter(elem))
                            {
                                return true;
                            }
                        }
                    }
                    else if (GlobalSettings.SelectOnTabMode == ApplicationHandlers.SelectOnTabMode.Elements)
                    {
                        // Elements mode: only a generic-model DirectShape can pass.
                        if (elem.Category != null)
                        {
                            if (elem.Category.Id == new ElementId((int)BuiltInCategory.OST_GenericModel)
                                && elem.GetType().Name == nameof(DirectShape))
                            {
                                var isOnlyTrees = false;
                                // A DirectShape counts only if it belongs to an assembly whose
                                // members are all generic-model DirectShapes. An assembly with no
                                // members passes this test, because isCorrect starts true.
                                if (elem.AssemblyInstanceId != null)
                                {
                                    if (elem.AssemblyInstanceId != ElementId.InvalidElementId)
                                    {
                                        var parentElement = GlobalSettings.Doc.GetElement(elem.AssemblyInstanceId) as AssemblyInstance;
                                        var allElements = parentElement!.GetMemberIds()
                                            .Select(i => GlobalSettings.Doc.GetElement(i)).ToList();
                                        var isCorrect = true;
                                        // A member with a null Category throws here, and the catch
                                        // below turns that into false.
                                        foreach (var element in allElements)
                                        {
                                            if (element.Category.Id != new ElementId((int)BuiltInCategory.OST_GenericModel) || 
                                                element.GetType().Name != nameof(DirectShape))
                                            {
                                                isCorrect = false;
                                                break;
                                            }
                                        }
                                        if (isCorrect)
                                        {
                                            isOnlyTrees = true;
                                        }
                                    }
                                }
                                if (isOnlyTrees)
                                {
                                    return true;
                                }
                                else
                                {
                                    // A DirectShape that is loose, or sits in a mixed assembly, is
                                    // rejected and flips the shared mode to Assemblies. The next
                                    // element Revit asks about is then judged by the Assemblies
                                    // branch. Example: testing one loose tree shape moves all
                                    // later checks to the assembly rules.
                                    GlobalSettings.SelectOnTabMode = ApplicationHandlers.SelectOnTabMode.Assemblies;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Assemblies mode, first check: an assembly instance passes when all of
                        // its members are generic-model DirectShapes.
                        if (elem.Category != null)
                        {
                            if (elem.Category.Id == new ElementId((int)BuiltInCategory.OST_Assemblies))
                            {
                                // If an element in the Assemblies category is not an
                                // AssemblyInstance, the null-forgiving dereference throws and the
                                // catch returns false.
                                var parentElement = elem as AssemblyInstance;
                                var allElements = parentElement!.GetMemberIds()
                                    .Select(i => GlobalSettings.Doc.GetElement(i)).ToList();
                                var isCorrect = true;
                                foreach (var element in allElements)
                                {
                                    if (element.Category.Id != new ElementId((int)BuiltInCategory.OST_GenericModel) || 
                                        element.GetType().Name != nameof(DirectShape))
                                    {
                                        isCorrect = false;
                                        break;
                                    }
                                }
                                if (isCorrect)
                                {
                                    return true;
                                }
                            }
                        }
                        // Second check: a DirectShape passes only when it is not part of an
                        // all-DirectShape assembly, so members of such an assembly can be picked
                        // only through the assembly itself.
                        if (elem.Category != null)
                        {
                            if (elem.Category.Id == new ElementId((int)BuiltInCategory.OST_GenericModel) 
                                && elem.GetType().Name == nameof(DirectShape))
                            {
                                var isCorrect = false;
                                if (elem.AssemblyInstanceId != null)
                                {
                                    if (elem.AssemblyInstanceId != ElementId.InvalidElementId)
                                    {
                                        var parentElement = GlobalSettings.Doc.GetElement(elem.AssemblyInstanceId) as AssemblyInstance;
                                        var allElements = parentElement!.GetMemberIds()
                                            .Select(i => GlobalSettings.Doc.GetElement(i)).ToList();
                                        var isCorrectList = true;
                                        foreach (var element in allElements)
                                        {
                                            if (element.Category.Id != new ElementId((int)BuiltInCategory.OST_GenericModel) || 
                                                element.GetType().Name != nameof(DirectShape))
                                            {
                                                isCorrectList = false;
                                                break;
                                            }
                                        }
                                        if (isCorrectList)
                                        {
                                            isCorrect = true;
                                        }
                                    }
                                }
                                // isCorrect here means the shape's assembly qualified. False
                                // covers both a loose shape and one in a mixed assembly, and both
                                // are accepted.
                                if (!isCorrect)
                                {
                                    if (elem.Category.Id == new ElementId((int)BuiltInCategory.OST_GenericModel) 
                                        && elem.GetType().Name == nameof(DirectShape))
                                    {
                                        return true;
                                    }
                                }    
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            // Reached for every element no branch accepted, and after any exception.
            return false;
        }
        /// <summary>
        /// Rejecting every reference limits picking to whole elements.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
