/*
 * Registers a Revit dynamic updater on the generic annotation category, for both any change and
 * element addition. When selection mode is SnappingPoints, it finds an added or modified family
 * instance whose symbol passes the line-family filter. For such an instance it marks the Esc
 * sender in shared state, sends Esc, and stores the instance id, which GetElementId hands to
 * callers. Changes made while the document synchronises with central are ignored, using a flag set
 * and cleared by the synchronising and synchronized events. Register must run before UnRegister or
 * GetElementId, since both read _updater.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.LineMeasureAddingUpdaterNS
{
    internal class LineMeasureAddingUpdater : ILineMeasureAddingUpdater
    {
        private readonly IFiltersFactory _filtersFactory;
        private Updater _updater;

        public LineMeasureAddingUpdater(IFiltersFactory filtersFactory)
        {
            _filtersFactory = filtersFactory;
        }

        public void Register(UIControlledApplication uiControlledApp)
        {
            _updater = new Updater(uiControlledApp, _filtersFactory);
            UpdaterRegistry.RegisterUpdater(_updater);
            // The same updater id gets two triggers on this category: one for any change and one
            // for element addition.
            UpdaterRegistry.AddTrigger(_updater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_GenericAnnotation), Element.GetChangeTypeAny());
            UpdaterRegistry.AddTrigger(_updater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_GenericAnnotation), Element.GetChangeTypeElementAddition());
        }

        public void UnRegister()
        {
            // Uses the id of the updater created in Register, so calling this first would
            // dereference a null field.
            UpdaterRegistry.UnregisterUpdater(_updater.GetUpdaterId());
        }

        public ElementId GetElementId()
        {
            // Before any matching Execute run the property is null, so callers receive
            // InvalidElementId.
            return _updater.PastedInstance ?? ElementId.InvalidElementId;
        }

        private class Updater : IUpdater
        {
            private UpdaterId _updaterId;
            /// <summary>
            /// The UpdaterId built from the add-in id and this GUID is the key used for the
            /// triggers and for unregistering.
            /// </summary>
            private Guid Guid = new Guid("7bcd08e7-f010-4502-bc07-b9ab23c01c69");
            private Document _doc;
            private IFiltersFactory _filtersFactory;
            private bool _isSynchronisation;
            public ElementId PastedInstance { get; private set; }

            public Updater(UIControlledApplication uiControlledApplication, IFiltersFactory filtersFactory)
            {
                _filtersFactory = filtersFactory;
                _updaterId = new UpdaterId(uiControlledApplication.ActiveAddInId, Guid);
                // The two handlers set and clear _isSynchronisation around a
                // synchronise-with-central run.
                uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral += SychStart;
                uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral += SynchEnd;
            }

            private void SynchEnd(object sender, DocumentSynchronizedWithCentralEventArgs e)
            {
                _isSynchronisation = false;
            }

            private void SychStart(object sender, DocumentSynchronizingWithCentralEventArgs e)
            {
                _isSynchronisation = true;
            }

            public void Execute(UpdaterData data)
            {
                // Edits arriving during synchronisation return before PastedInstance is touched,
                // so a previously stored id stays.
                if (_isSynchronisation == true)
                    return;

                if (!(IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.SnappingPoints)))
                    return;

                // Cleared only after both checks pass, so a run that finds no matching instance
                // leaves InvalidElementId.
                PastedInstance = ElementId.InvalidElementId;
                _doc = data.GetDocument();

                // Added ids come before modified ids, and only family instances are kept; the
                // first one that passes the line-family symbol filter wins.
                var element = data.GetAddedElementIds()
                    .Concat(data.GetModifiedElementIds())
                    .Select(_doc.GetElement)
                    .Where(x => x is FamilyInstance)
                    .Cast<FamilyInstance>()
                    .FirstOrDefault(IsProperFamilyInstance);

                if (element == null)
                    return;

                // EscSender is set before the key press so that code reacting to Esc can tell it
                // came from this element change.
                IoCContainer.CurrentState.EscSender = EscSender.ScriptAfterElementRemovedOrAdded;

                IoCContainer.PressKey.Esc();
                PastedInstance = element.Id;
            }

            private bool IsProperFamilyInstance(FamilyInstance element)
            {
                return _filtersFactory.IsProperLineFamilySymbol(element.Symbol);
            }

            public UpdaterId GetUpdaterId()
            {
                return _updaterId;
            }

            public ChangePriority GetChangePriority()
            {
                return ChangePriority.Dimensions;
            }

            public string GetUpdaterName()
            {
                return "Ultimate Topography Edit Tool | LineMeasureAddingUpdater";
            }

            public string GetAdditionalInformation()
            {
                return "LineMeasureAddingUpdater";
            }
        }
    }
}
