/*
 * Lets the user pick a 3D point, either freely on a view or on one point cloud instance, and
 * returns null when the pick is cancelled or fails. The view overload sets a sketch plane on
 * vertical views inside a transaction group, commits it before prompting, and by default rolls the
 * group back so the model is left as it was.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;

namespace PointCloudAnalyzer.Selection
{
    public static class PickPointSelection
    {
        /// <summary>
        /// Picks point on view.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="objectSnapTypes">The object snap types.</param>
        /// <param name="description">The description.</param>
        /// <param name="rollbackTransactionGroup">The rollback transaction group.</param>
        /// <returns>XYZ.</returns>
        public static XYZ Pick(Document doc, ObjectSnapTypes objectSnapTypes, View view = null, string description = "Select point", bool rollbackTransactionGroup = true)
        {
            XYZ pickedPoint = null;
            view ??= new Autodesk.Revit.UI.UIDocument(doc).ActiveGraphicalView;
            using (TransactionGroup transGroup = new TransactionGroup(doc))
            {
                transGroup.Start(ResourceStrings.Decrypt(1498861439));
                Transaction transaction = new Transaction(doc);
                // A transaction is opened only when the document isn't already modifiable, so the
                // sketch plane change below can be made either way.
                if (!doc.IsModifiable)
                {
                    transaction.Start(ResourceStrings.Decrypt(1498861221));
                }
                try
                {
                    // A zero Z in the view direction means a horizontal look, as in a section or
                    // elevation; the sketch plane is then set through the view origin facing the
                    // viewer, and any failure here is ignored.
                    if (view.ViewDirection.Z.Equals(0))
                    {
                        view.SketchPlane = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(view.ViewDirection, view.Origin));
                    }
                }
                catch (Exception) { }
                using (transaction)
                {
                    if (transaction.HasStarted())
                    {
                        // The setup is committed before the prompt, so the pick runs with no open
                        // transaction.
                        transaction?.Commit();
                    }
                    try
                    {
                        pickedPoint = new Autodesk.Revit.UI.UIDocument(doc).Selection.PickPoint(objectSnapTypes, description);
                    }
                    catch
                    { }
                    // Rolling back discards the sketch plane change; Assimilate instead keeps it
                    // as one undo entry.
                    if (rollbackTransactionGroup)
                    {
                        transGroup.RollBack();
                    }
                    else
                    {
                        transGroup.Assimilate();
                    }
                }
            }
            return pickedPoint;
        }
        /// <summary>
        /// Picks the specified point cloud instance.
        /// </summary>
        /// <param name="pointCloudInstance">The point cloud instance.</param>
        /// <param name="description">The description.</param>
        /// <returns>XYZ.</returns>
        public static XYZ Pick(PointCloudInstance pointCloudInstance, string description = "Select point")
        {
            XYZ pickedPoint = null;
            try
            {
                // Only references on the given instance pass the filter, and the result is the
                // world-space point hit on it.
                Reference pickedReference = new Autodesk.Revit.UI.UIDocument(pointCloudInstance.Document).Selection.PickObject(ObjectType.PointOnElement,
                    new SelectionFilters.InstanceSelectionFilter(pointCloudInstance));
                pickedPoint = pickedReference.GlobalPoint;
            }
            catch (Exception) { }
            return pickedPoint;
        }
    }
}
