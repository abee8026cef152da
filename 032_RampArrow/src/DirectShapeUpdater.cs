/*
 * A Revit updater that reacts to changes in arrow DirectShapes, which are tied to their element by
 * name. Each run first removes the ramp schema entity from every ramp that no longer has a
 * matching shape. It then checks each modified arrow shape: a common arrow that was moved away
 * from its stored position is moved back. Other shapes linked to an element carrying ramp data are
 * passed to RampArrowCommand.ModifyFromDirectShape, and are moved back if that call throws.
 * Central synchronisation events toggle a flag that suspends all of this while syncing.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace RampArrow
{
    public class DirectShapeUpdater : IUpdater
    {
        private UpdaterId _updaterId = null;
        // In order to store data:
        private Schema mySchema = null;
        // The document that we are updating:
        Document _curDoc = null;
        /// <summary>
        /// Set by DocumentSynchronizingWithCentral and cleared by DocumentSynchronizedWithCentral,
        /// so Execute does nothing between those two events.
        /// </summary>
        bool isSyncing;

        public DirectShapeUpdater(UIControlledApplication uiControlledApplication)
        {
            //The ID must be unique, so an ID generated from a GUID is chosen.
            _updaterId = new UpdaterId(uiControlledApplication.ActiveAddInId, new Guid(Data.DirectShapeUpdaterGUID));
            isSyncing = false;
            uiControlledApplication.ControlledApplication.DocumentSynchronizingWithCentral += OnDocumentSyncing;
            uiControlledApplication.ControlledApplication.DocumentSynchronizedWithCentral += OnDocumentSynced;
        }

        private void OnDocumentSynced(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            isSyncing = false;
        }

        private void OnDocumentSyncing(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            isSyncing = true;
        }

        public void Execute(UpdaterData data)
        {
            if (isSyncing)
            {
                return;
            }

            // Without the ramp schema no ramp can carry arrow data, so there is nothing to clean
            // up or update.
            mySchema = RampExtensibleStorage.GetSchema();
            if (mySchema == null)
                return;

            _curDoc = data.GetDocument();

            // check if an element has been deleted
            // look for elements with that schema if it still exists
            // if so, delete the schema from there
            foreach (var el in new FilteredElementCollector(_curDoc)?.OfCategory(BuiltInCategory.OST_Ramps)?.WhereElementIsNotElementType()?.ToList())
            {
                // A ramp keeps its entity only while some DirectShape is named with the prefix
                // plus its UniqueId; shapes still named with an integer id do not count here.
                if (!new FilteredElementCollector(_curDoc)?.OfClass(typeof(DirectShape))?.Any(i => i.Name == Data.DirectShapeNamePrefix + el.UniqueId) == true)
                {
                    el.DeleteEntity(mySchema);
                }
            }

            // iterate over modified directshape to check and correct their positions:
            foreach (var modifiedElementId in data.GetModifiedElementIds()?.ToList())
            {
                if (!(_curDoc.GetElement(modifiedElementId) is DirectShape ds))
                    continue;

                // Ordinal comparison keeps the prefix match independent of culture.
                if (ds.Name.Length < Data.DirectShapeNamePrefix.Length || !ds.Name.StartsWith(Data.DirectShapeNamePrefix, StringComparison.Ordinal))
                {
                    continue;
                }
                // A common arrow is checked against its stored position using the highest curve
                // endpoint; if the two differ by 1e-05 internal units or more, the shape is moved
                // back by the difference.
                if (IsCommonArrow(ds))
                {
                    var topPoint = GetTopPoint(ds);
                    var position = DirectShapeExtensibleStorage.GetPosition(ds);
                    if (topPoint.DistanceTo(position) >= 1e-05)
                    {
                        ShowMessage(Data.MessageMoveCommonArrowText);
                        ElementTransformUtils.MoveElement(_curDoc, ds.Id, position - topPoint);
                        // Returning here ends the whole run, so later modified elements in this
                        // batch are not checked.
                        return;
                    }
                }
                var boundaryEl = GetBoundaryElement(ds);
                if (boundaryEl == null)
                {
                    continue;
                }
                // Only shapes whose linked element carries a valid ramp schema entity are rebuilt.
                var ext = boundaryEl.GetEntity(mySchema);
                if (ext.IsValid() == false)
                {
                    continue;
                }
                var command = new RampArrowCommand();
                try {
                    command.ModifyFromDirectShape(ds);
                }
                catch (Exception)
                {
                    // On failure the shape is moved back to the position last saved in its entity.
                    ShowMessage(Data.MessageErrorText);
                    var topPoint = command.GetTopPoint(ds);
                    var position = DirectShapeExtensibleStorage.GetPosition(ds);
                    ElementTransformUtils.MoveElement(_curDoc, ds.Id, position - topPoint);
                }
            }
        }

        private Element GetBoundaryElement(DirectShape ds)
        {
            // For example, "Arrow_42" parses and is resolved as ElementId 42; any non-numeric rest
            // is looked up as a UniqueId.
            var idText = ds.Name.Substring(Data.DirectShapeNamePrefix.Length);
            if (int.TryParse(idText, out int id))
            {
                // This is required for the elements made to support earlier IDs
                return ds.Document.GetElement(new ElementId(id));
            }
            // But now we are going to use Document.GetElement(string uid) :
            return _curDoc.GetElement(idText);
        }

        private bool IsCommonArrow(DirectShape ds)
        {
            // A shape counts as a common arrow when its geometry has three or fewer objects; a
            // shape with more objects takes the full update path.
            return ds.get_Geometry(new Options()).Count() <= 3;
        }

        public Autodesk.Revit.DB.UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        public Autodesk.Revit.DB.ChangePriority GetChangePriority()
        {
            return (Autodesk.Revit.DB.ChangePriority)16;
        }

        public string GetUpdaterName()
        {
            return nameof(DirectShapeUpdater);
        }

        public string GetAdditionalInformation()
        {
            return "Revit2020RampArrow element updater";
        }

        private void ShowMessage(string text)
        {
            new TaskDialog("RampArrow")
            {
                MainInstruction = text,
                CommonButtons = TaskDialogCommonButtons.Close,
                DefaultButton = TaskDialogResult.Close
            }.Show();
        }

        /// <summary>
        /// Returns the curve endpoint with the greatest Z among the shape's geometry. Objects that
        /// are not curves are ignored, a tie keeps the first point found, and null comes back when
        /// there is no geometry or no curve.
        /// </summary>
        private XYZ GetTopPoint(DirectShape ds)
        {
            var geomElem = ds.get_Geometry(new Options());
            if (geomElem == null)
            {
                return null;
            }
            XYZ topPoint = null;
            double topZ = double.MinValue;

            foreach (var geom in geomElem)
            {
                if (geom is Curve curve)
                {
                    var pointStart = curve.GetEndPoint(0);
                    var pointEnd = curve.GetEndPoint(1);
                    if (pointStart.Z > topZ)
                    {
                        topZ = pointStart.Z;
                        topPoint = pointStart;
                    }
                    if (pointEnd.Z > topZ)
                    {
                        topZ = pointEnd.Z;
                        topPoint = pointEnd;
                    }
                }
            }
            return topPoint;
        }
    }
}
