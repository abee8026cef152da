/*
 * Builds and maintains two marker solids for a selected vertex point, one above it and one below,
 * each held in its own DirectShape element. Update sizes both shapes from the edit mode's current
 * radius and reuses the existing DirectShape elements while they are still valid, creating new
 * ones otherwise. Delete, and a radius below the short curve tolerance, only replace the geometry
 * with nothing, so the elements stay in the document for later calls. Each change opens its own
 * transaction only when the document is not already modifiable, so the class works both inside and
 * outside a caller's transaction.
 */
using PointCloudAnalyzer.Extensions;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using AlignmentCreator.Geometry.GeometryCreation;

namespace AlignmentCreator.Common.Modes.Core.Handles
{
    public class VertexHandles
    {
        /// <summary>
        /// Update sets this to the two handle elements and Delete sets it to an empty list; an
        /// entry can be null when creating that element failed.
        /// </summary>
        public List<DirectShape> Handles = new List<DirectShape>();
        /// <summary>
        /// Holds the text of its own name, which is given to every handle element Update creates.
        /// </summary>
        public string VertexPointHandleName = nameof(VertexPointHandleName);

        /// <summary>
        /// Kept across calls so Update reshapes the same elements instead of adding new ones each
        /// time.
        /// </summary>
        DirectShape lowHandleDir, highHandleDir;
        Document doc;
        UIDocument uidoc;

        Color defaultColor = new Color(0, 0, 255);

        public VertexHandles(Document doc)
        {
            this.doc = doc;
            uidoc = new UIDocument(doc);
        }

        public List<GeometryObject> CreateTopHandleVertexPoint(VertexPoint vertexPoint, double radius)
        {
            // A null, deleted or invalid element or a missing position yields an empty list, which
            // leaves that handle without geometry.
            if (vertexPoint.Element?.IsValidObject != true || vertexPoint.Position == null)
                return new List<GeometryObject>();

            // Shrinks the radius by a factor of 1.25 and then clamps it to the short curve
            // tolerance; a radius of 2.5 becomes 2, so the pyramid is placed 8 above the vertex
            // with size arguments of 10 and 2.
            radius = radius / (1 + 0.25);
            radius = radius < GeometrySettings.ShortCurveTolerance ? GeometrySettings.ShortCurveTolerance : radius;

            var solid = ShapeCreator.CreatePyramid(vertexPoint.Position + radius * 4 * XYZ.BasisZ, radius * ((4) + 1), radius, defaultColor);

            var objects = new List<GeometryObject>() { solid };
            return objects;
        }

        public List<GeometryObject> CreateBottonHandleVertexPoint(VertexPoint vertexPoint, double radius)
        {
            if (vertexPoint.Element?.IsValidObject != true || vertexPoint.Position == null)
                return new List<GeometryObject>();

            radius = radius < GeometrySettings.ShortCurveTolerance ? GeometrySettings.ShortCurveTolerance : radius;

            // Builds the top pyramid and turns it 180 degrees about the Y axis through the vertex,
            // mirroring it below the point; the top method's own 1.25 scaling still applies after
            // this clamp.
            var objects = CreateTopHandleVertexPoint(vertexPoint, radius);

            objects = objects.Select(i => GeometryOperations.Rotate((Solid)i, vertexPoint.Position, XYZ.BasisY, 180)).Cast<GeometryObject>().ToList();

            return objects;
        }

        public void Update(VertexPoint vertexPoint, List<IAlignmentElement> currentSelectedElements)
        {
            Transaction transaction = new Transaction(doc);

            // A radius under the tolerance hides both handles by giving them empty geometry.
            if (EditMode.Management.EditMode.CurrentRadius < GeometrySettings.ShortCurveTolerance)
            {
                if (!doc.IsModifiable)
                    transaction.Start("Removeing point handles...");
                highHandleDir?.SetShape(new List<GeometryObject>());
                lowHandleDir?.SetShape(new List<GeometryObject>());

                if (transaction.HasStarted())
                    transaction.Commit();
            }
            else
            {
                if (vertexPoint == null)
                    return;

                // Nothing changes when several elements of different types are selected, so
                // handles from an earlier call stay as they were.
                if (currentSelectedElements.Count > 1 && currentSelectedElements.IsDifferentTypes())
                    return;

                var highHandlePointCurves = new List<GeometryObject>();
                var lowHandlePointCurves = new List<GeometryObject>();

                // In a view looking straight up or down the Z axis both lists stay empty, so the
                // handles are cleared there rather than drawn.
                if (!uidoc.ActiveGraphicalView.ViewDirection.IsAlmostEqualTo(XYZ.BasisZ)
                    && !uidoc.ActiveGraphicalView.ViewDirection.IsAlmostEqualTo(-XYZ.BasisZ))
                {
                    highHandlePointCurves = CreateTopHandleVertexPoint(vertexPoint, EditMode.Management.EditMode.CurrentRadius);
                    lowHandlePointCurves = CreateBottonHandleVertexPoint(vertexPoint, EditMode.Management.EditMode.CurrentRadius);
                }

                transaction = new Transaction(doc);

                if (!doc.IsModifiable)
                    transaction.Start("Creating point handles...");

                try
                {
                    // A handle is recreated only when it is missing or no longer valid; any
                    // exception while creating or reshaping it is swallowed, so the other handle
                    // is still processed.
                    if (highHandleDir?.IsValidObject != true)
                    {
                        highHandleDir = DirectShape.CreateElement(doc, new ElementId((BuiltInCategory)(-2001012)));
                        highHandleDir.Name = VertexPointHandleName;
                        highHandleDir?.SetPresentationType(true);
                    }
                    highHandleDir?.SetShape(highHandlePointCurves.Cast<GeometryObject>().ToList());
                }
                catch
                {
                }

                try
                {
                    if (lowHandleDir?.IsValidObject != true)
                    {
                        lowHandleDir = DirectShape.CreateElement(doc, new ElementId((BuiltInCategory)(-2001012)));
                        lowHandleDir.Name = VertexPointHandleName;
                        lowHandleDir?.SetPresentationType(true);
                    }
                    lowHandleDir?.SetShape(lowHandlePointCurves.Cast<GeometryObject>().ToList());
                }
                catch
                {
                }

                Handles = new List<DirectShape>() { highHandleDir, lowHandleDir };
                if (transaction.HasStarted())
                    transaction.Commit();
            }
        }

        public bool IsValid()
        {
            // True when at least one of the two handle elements still exists in the document.
            return new List<DirectShape>() { highHandleDir, lowHandleDir }.Where(i => i?.IsValidObject ?? false).Any();
        }

        public void Delete()
        {
            // Only handles that are still valid are cleared; their elements stay in the document
            // with empty geometry.
            var dirs = new List<DirectShape>() { highHandleDir, lowHandleDir }
                        .Where(i => i?.IsValidObject ?? false);

            if (dirs.Any())
            {
                Transaction transaction;

                try
                {
                    transaction = new Transaction(doc);
                    if (!doc.IsModifiable)
                        transaction.Start("Removeing point handles...");

                    foreach (var dir in dirs)
                    {
                        dir?.SetShape(new List<GeometryObject>());
                    }

                    if (transaction.HasStarted())
                        transaction.Commit();
                }
                catch
                {

                }
            }

            // The list is emptied whether or not any handle was cleared and even after an
            // exception.
            Handles = new List<DirectShape>();
        }
    }
}
