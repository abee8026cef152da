/*
 * Keeps a sketch mesh in step when the user drags one of its edit-point family instances. Revit
 * calls Execute after a geometry change. It finds the edit point whose instance moved and checks
 * the new reference position against a box around the point's original location. If the check
 * fails, it moves the instance back. Otherwise it stores the new position, rebuilds the spline of
 * each row holding the point, and replaces the pinned DirectShape preview drawn from all row
 * splines. State is shared through the static
 * EditingSettings.MeshControlSettings.CurrentSketchMesh and GlobalSettings.Document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.Builders;
using ModifyTopography.Common;
using ModifyTopography.Common.Entities.SketchMesh;
using ModifyTopography.Common.Settings;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;
using ModifyTopography.SelectionRegion.EditSketch;
using ModifyTopography.Storages;
using static ModifyTopography.Common.Settings.PluginSettings;

namespace ModifyTopography.Updaters
{
    internal class RepositioningReferencePointUpdater : IUpdater
    {
        public static readonly string UpdaterName = "RepositioningReferencePointUpdater_ModifyTopography";

        /// <summary>
        /// Static and overwritten by each constructor; DisableUpdaters reads it, so until one
        /// instance is built it is null and those calls throw inside their empty catches.
        /// </summary>
        public static UpdaterId UpdaterId;
        public RepositioningReferencePointUpdater(Autodesk.Revit.ApplicationServices.Application application)
            => UpdaterId = new UpdaterId(application.ActiveAddInId, Guids.GuidRepositioningPointUpdater);


        public string GetAdditionalInformation() => "Repositioning edit points updater";

        public ChangePriority GetChangePriority()
            => ChangePriority.FloorsRoofsStructuralWalls;

        public UpdaterId GetUpdaterId() => UpdaterId;

        public string GetUpdaterName() => UpdaterName;

        void IUpdater.Execute(UpdaterData data)
        {
            try
            {
                if (Messages.SynchronizationWithCentral.IsSyncActive)
                    return;
                // Only a single modified element is handled; moving two or more elements in one
                // change is ignored entirely.
                if (!data.GetModifiedElementIds().Count.Equals(1))
                    return;

                var modifiedElementId = data.GetModifiedElementIds().First();

                var ep = new List<EditPoint>();
                ep.AddRange(EditingSettings.MeshControlSettings.CurrentSketchMesh.SketchMeshRows
                    .SelectMany(x => x.InteriorEditPoints).ToList());
                ep.AddRange(EditingSettings.MeshControlSettings.CurrentSketchMesh.SketchMeshRows
                    .SelectMany(x => x.ExteriorEditPoints).ToList());
                // Grouping by Id keeps the first of each, so a point listed in more than one row
                // is counted once.
                ep = ep.GroupBy(x => x.Id)
                    .Select(x => x.First()).ToList();

                // Missing or deleted instances are dropped first, so the moved element must be a
                // live edit-point instance.
                var eps = ep.Select(x => x.FamilyInstance)
                    .Where(x => x != null).Where(x => x.IsValidObject).Select(x => x.Id)
                    .ToList();

                if (!eps.Contains(modifiedElementId))
                    return;

                var currentEditPoint =
                    EditingSettings.MeshControlSettings.CurrentSketchMesh.InteriorEditPoints.FirstOrDefault(x =>
                        x.FamilyInstance.Id.Equals(modifiedElementId));

                // Interior points are searched before exterior ones; if neither mesh-level list
                // holds the instance the change is ignored.
                if (currentEditPoint == null)
                    currentEditPoint =
                        EditingSettings.MeshControlSettings.CurrentSketchMesh.ExteriorEditPoints.FirstOrDefault(x =>
                            x.FamilyInstance.Id.Equals(modifiedElementId));

                if (currentEditPoint == null)
                    return;


                var locationPoint = currentEditPoint.CurrentPoint;
                var referencePosition = currentEditPoint.FamilyInstance.GetReferencePointPosition();

                // A change that leaves the reference point at the already accepted position needs
                // no work.
                if (locationPoint.IsAlmostEqualTo(referencePosition))
                    return;

                var isValidEdit = IsValidEditSketchMeshByXY(currentEditPoint);

                if (!isValidEdit)
                {
                    TaskDialog.Show(DialogTitle, MLService.Translate("msgEditOutOfBounds"));
                    // The translation is stored minus new, so the instance returns to its last
                    // accepted position: accepted at (0,0,0) and dragged to (6,0,0), it moves by
                    // (-6,0,0).
                    ElementTransformUtils.MoveElement(GlobalSettings.Document, modifiedElementId,
                        locationPoint.Subtract(referencePosition));
                    return;
                }

                // The new position becomes the accepted one before the rows are rebuilt.
                currentEditPoint.CurrentPoint = referencePosition;

                // Only rows containing this point by Id, in either list, have their splines
                // rebuilt.
                var rows = EditingSettings.MeshControlSettings.CurrentSketchMesh.SketchMeshRows
                    .Where(x =>
                        x.InteriorEditPoints.Any(editPoint => editPoint.Id.Equals(currentEditPoint.Id)) ||
                        x.ExteriorEditPoints.Any(editPoint => editPoint.Id.Equals(currentEditPoint.Id)))
                    .ToList();

                rows.ForEach(x => x.RebuildSpline());

                var isValidEditZ = IsValidEditSketchMeshByZ(rows);

                if (!isValidEditZ)
                {
                    // On rejection the accepted position is restored, the same rows are rebuilt
                    // again and the instance is moved back; execution then continues, so the
                    // preview is still redrawn.
                    currentEditPoint.CurrentPoint = locationPoint;
                    rows.ForEach(x => x.RebuildSpline());
                    TaskDialog.Show(DialogTitle, MLService.Translate("msgEditOutOfBounds"));
                    ElementTransformUtils.MoveElement(GlobalSettings.Document, modifiedElementId,
                        locationPoint.Subtract(referencePosition));
                }

                try
                {
                    // The previous preview is deleted first so only one exists; a failed delete is
                    // ignored and a new shape is still created.
                    if (EditingSettings.MeshControlSettings.CurrentSketchMesh.DirectShapeSegments?
                        .IsValidObject == true)
                        GlobalSettings.Document.Delete(new List<ElementId>
                            { EditingSettings.MeshControlSettings.CurrentSketchMesh.DirectShapeSegments.Id });
                }
                catch (Exception)
                {
                }

                var curves = EditingSettings.MeshControlSettings.CurrentSketchMesh.SketchMeshRows
                    .Select(x => x.Spline)
                    .Where(x => x != null).ToList();

                EditingSettings.MeshControlSettings.CurrentSketchMesh.DirectShapeSegments = DirectShapeFactory
                    .CreateDirectShape(GlobalSettings.Document, curves, "SketchMesh",
                        BuiltInCategory.OST_GenericModel);

                EditingSettings.MeshControlSettings.CurrentSketchMesh.DirectShapeSegments.Pinned = true;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Builds a box centred on OriginalPoint reaching 0.45 of a cell length each way in X and
        /// 0.45 of a cell width each way in Y, then tests the reference position against it.
        /// Example: cells 10 by 8 give a 9 by 7.2 box, so a point with original (0,0,0) is accepted
        /// within 4.5 in X and 3.6 in Y.
        /// </summary>
        public bool IsValidEditSketchMeshByXY(EditPoint editPoint)
        {
            var familyInstance = editPoint.FamilyInstance;
            var referencePosition = familyInstance.GetReferencePointPosition();

            var value = 0.45;

            var lengthValue = EditingSettings.MeshControlSettings.CurrentSketchMesh.SketchGridGenerator.CellLength *
                              value;
            var widthValue =
                EditingSettings.MeshControlSettings.CurrentSketchMesh.SketchGridGenerator.CellWidth * value;

            var p2 = editPoint.OriginalPoint + XYZ.BasisX.Negate() * lengthValue +
                     XYZ.BasisY.Negate() * widthValue;
            var p1 = editPoint.OriginalPoint + XYZ.BasisX.Negate() * lengthValue + XYZ.BasisY * widthValue;
            var p3 = editPoint.OriginalPoint + XYZ.BasisX * lengthValue + XYZ.BasisY * widthValue;
            var p4 = editPoint.OriginalPoint + XYZ.BasisX * lengthValue + XYZ.BasisY.Negate() * widthValue;

            var isInside = GeometryFunctions.IsPointInsideRectangle(referencePosition, new List<XYZ> { p2, p1, p3, p4 });

            return isInside;
        }

        public bool IsValidEditSketchMeshByZ(List<SketchMeshRow> segments)
        {
            return true;
        }
    }
}
