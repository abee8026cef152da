/*
 * Builds a toposolid from the enabled cross sections of an alignment shape. The command returns
 * Cancelled when there is no active document, for family documents, and for a project on Revit
 * 2024 or later that has no levels. It also returns Cancelled when no alignment can be resolved.
 * The alignment comes from the first qualifying selected DirectShape, or else from an interactive
 * pick limited by AlignmentValidShapeFilter. The shape must then carry a storage schema and at
 * least one cross section, or an error dialog is shown. Every path past the alignment check
 * returns Succeeded, even when nothing is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using AlignmentCreator.Extensions;
using AlignmentCreator.Common.AlignmentCreation;
using AlignmentCreator.Storages;

namespace AlignmentCreator.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class ExtractTopoFromAlignmentCommand : IExternalCommand
    {
        public ExtractTopoFromAlignmentCommand() { }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var c = new CheckMulti.clCheck(commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);

            UIApplication uiapp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application application = uiapp.Application;

            if (null == uiapp.ActiveUIDocument) return Result.Cancelled;
            UIDocument uidoc = uiapp.ActiveUIDocument;

            Document document = uidoc.Document;
            if (document?.IsFamilyDocument == true) return Result.Cancelled;

            // If parsing throws, RevitVersionNumber keeps whatever value it already held, and the
            // level check below reads that value.
            try
            { AlignmentSetup.RevitVersionNumber = int.Parse(application.VersionNumber); }
            catch { }

            LocalizationHelper.Translate();
            // The level check runs before any selection is read, so a project with no Level ends
            // here with a warning.
            if (AlignmentSetup.RevitVersionNumber >= 2024)
            {
                var levels = new FilteredElementCollector(document).OfClass(typeof(Level)).ToList();
                if (!levels.Any())
                {
                    TaskDialog td = new TaskDialog(LocalizationHelper.Translate("AlgMode_Error_Header")) { TitleAutoPrefix = false, MainIcon = TaskDialogIcon.TaskDialogIconWarning, MainContent = LocalizationHelper.Translate("POM_Created_MainContent2") };
                    td.Show();
                    return Result.Cancelled;
                }
            }

            DirectShape ds = null;
            object alignment = null;
            var selectedAlignments = new List<DirectShape>();
            try
            {
                // Several selected alignments are allowed here, and the first one is used.
                selectedAlignments = uidoc.Selection.GetElementIds()
                  .Select(x => document.GetElement(x)).OfType<DirectShape>()
                  .Where(x => x.IsAlignment()).ToList();
            }
            catch (Exception e) { }

            if (selectedAlignments.Any())
            {
                try
                {
                    ds = selectedAlignments.FirstOrDefault();
                    // If Get throws, alignment stays null and the flow moves on to the pick step.
                    alignment = AlignmentFactory.Get(ds);
                }
                catch { }
            }
            if (null == alignment)
            {
                try
                {
                    if (null != uidoc)
                    {
                        uidoc.SetGraphicalView();
                    }
                    // Pressing Escape makes PickObject throw, and the catch leaves alignment null
                    // so the check below cancels.
                    var pickObject = uidoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, new SelectionFilters.AlignmentValidShapeFilter(), LocalizationHelper.Translate("SelectObject"));
                    Element pickedElement = document.GetElement(pickObject);
                    ds = pickedElement as DirectShape;
                    alignment = AlignmentFactory.Get(ds);
                }
                catch { }
            }

            // Both conditions must hold. For example, a selected shape whose Get throws, followed
            // by a cancelled pick, leaves ds set but alignment null, and the command returns
            // Cancelled.
            if (true != ds?.IsValidObject || alignment == null)
            {
                return Result.Cancelled;
            }

            // Only shapes carrying one of the tool's two storage schemas are accepted; any other
            // shape gets the error dialog.
            var hasSlf4 = ds.GetEntitySchemaGuids().Any(x => x.Equals(AlignmentStorage.MatchReferenceSurfacePointsSchemaGuid) ||
            x.Equals(AlignmentStorage.CrossSectionsStorageGuid));
            if (hasSlf4)
            {
                // An empty cross-section list gets the same error dialog as a missing schema.
                var crosssections = AlignmentStorage.GetCrossSections(ds);
                if (false == crosssections.Any())
                {
                    var header = LocalizationHelper.Translate("AlgMode_Error_Header");
                    TaskDialog td = new TaskDialog(header) { TitleAutoPrefix = false, MainIcon = TaskDialogIcon.TaskDialogIconInformation, MainContent = LocalizationHelper.Translate("AlgMode_Error_Content") };
                    td.Show();
                }
                else
                {
                    // When sections exist but none is enabled, no dialog is shown and nothing is
                    // built, yet the command still returns Succeeded.
                    var hasXS = crosssections.Any(x => x.IsEnabled);
                    if (hasXS)
                    {
                        // The alignment is passed as the untyped object that AlignmentFactory.Get
                        // returned.
                        ToposolidBuilder.CreateToposolid(document, alignment);
                    }
                }
            }
            else
            {
                var header = LocalizationHelper.Translate("AlgMode_Error_Header");
                TaskDialog td = new TaskDialog(header) { TitleAutoPrefix = false, MainIcon = TaskDialogIcon.TaskDialogIconInformation, MainContent = LocalizationHelper.Translate("AlgMode_Error_Content") };
                td.Show();
            }
            return Result.Succeeded;
        }
    }
}
