/*
 * Finds a point cloud instance, either from a selection of exactly one element or by asking the
 * user to pick one, then starts a session with it and stores the result of raising a UI control
 * handler as the pending request. Before any document checks, it clears a shared sync flag and
 * attaches tracker handlers to the central sync events. It cancels when there is no active UI
 * document, or the document is null or a family document. A private ribbon check reports whether
 * the first panel under a given name is both visible and enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Reflection;
using Autodesk.Revit.UI.Selection;
using PointCloudAnalyzer.PointCloudToTopography.Handlers;
using CheckMulti;

namespace PointCloudAnalyzer.DB
{
    [Transaction(TransactionMode.Manual)]
    public class PointCloudToTopographyCommand : IExternalCommand
    {
        /// <summary>
        /// The entry method
        /// </summary>
        public Result Execute( ExternalCommandData commandData, ref string message, ElementSet elements )
        {
            var check = new CheckMulti.clCheck( commandData.Application , Assembly.GetExecutingAssembly().Location ) ;

            CentralSyncTracker.IsSynchronizing = false ;
            
            // Handlers are attached on every run, ahead of the document checks, so this still
            // happens when the command then cancels.
            commandData.Application.Application.DocumentSynchronizingWithCentral += CentralSyncTracker.OnDocumentSynchronizing ;
            commandData.Application.Application.DocumentSynchronizedWithCentral += CentralSyncTracker.OnDocumentSynchronized ;

            if ( commandData.Application.ActiveUIDocument == null)
            {
                return Result.Cancelled;
            }
            var uiDoc = commandData.Application.ActiveUIDocument;
            var doc = uiDoc.Document;
            if (doc == null || doc.IsFamilyDocument)
            {
                return Result.Cancelled;
            }
            Localizer.LoadTranslations();
            PointCloudInstance pcFile = null;
            // The projection is lazy, so Count and First each enumerate again and repeat the
            // GetElement calls.
            IEnumerable<Element> elementsIds = uiDoc.Selection.GetElementIds().Select(o => doc.GetElement(o));
            // Only a single selected point cloud is taken directly; selecting two point clouds
            // still leads to picking.
            if (elementsIds.Count().Equals(1) && (elementsIds.First() as PointCloudInstance) != null)
            {
                pcFile = elementsIds.First() as PointCloudInstance;
            }
            else
            {
                if (uiDoc != null) GeometryExtensions.EnsureActiveView(uiDoc);
                try
                {
                    // PickObject throws when the user cancels, and the empty catch leaves pcFile
                    // null; a picked element that is not a point cloud also gives null through the
                    // cast.
                    pcFile = doc.GetElement(uiDoc.Selection.PickObject(ObjectType.Element, new SetProjectBasePoint.SelectionFilters.PointCloudSelectionFilter()
                    , Localizer.Translate(ResourceStrings.ok(1498864016)))) as PointCloudInstance;
                }
                catch { }

            }

            // A missing or deleted instance ends the command as Succeeded, not Cancelled, without
            // starting a session.
            if (pcFile?.IsValidObject != true) return Result.Succeeded;

            // The session is started with the instance before the handler is raised and its result
            // is stored.
            SessionState.StartSession(pcFile);
            SessionState.SetPendingRequest(UIControlHandler.Instance.Raise());
            return Result.Succeeded;
        }
        private bool ButtonEnabled(UIApplication uiApp)
        {
            try
            {
                var check = new CheckMulti.clCheck( uiApp , Assembly.GetExecutingAssembly().Location ) ;

                return GetButtonState(uiApp);
            }
            catch
            {
                // Any exception, including one from creating the check object, reports the button
                // as disabled.
                return false;
            }
        }

        private bool GetButtonState(UIApplication uiApp)
        {
            var panels = uiApp.GetRibbonPanels(ResourceStrings.ok(1498864369));
            if (!CollectionHelper.HasItems(panels)) return false;
            // Only the first panel returned is considered.
            var panel = panels[0];
            return panel.Visible && panel.Enabled; 
        }
    }
}
