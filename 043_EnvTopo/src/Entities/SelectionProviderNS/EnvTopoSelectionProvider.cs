/*
 * Runs an interactive point-picking session on a terrain mesh inside a Revit transaction group.
 * Start prepares the EnvMesh pieces and a PreviewCreator, then loops picking points until the view
 * window closes or its state reads Cancel or Finish. Each pick toggles a point in whichever piece
 * contains it. On success the shape is built, the source element deleted and the group merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using EnvTopo.Entities.PreviewCreatorNS;
using EnvTopo.Entities.RevitViewNS;
using EnvTopo.GeometryEntities;

namespace EnvTopo.Entities.SelectionProviderNS
{
    /// <summary>
    /// Encapsulate user selection starting point and appropriate behaviour.
    /// </summary>
    public class EnvTopoSelectionProvider : ISelectionProvider
    {
        /// <summary>
        /// Supplied once by the constructor; the other fields are set by Initialise, so Start must
        /// run before any other member uses them.
        /// </summary>
        private readonly IRevitView _revitView;
        private UIApplication _uiApp;
        private Document _doc;
        private UIDocument _uiDoc;
        private IList<XYZ> _points;
        private PreviewCreator _previewCreator;
        private IList<EnvMesh> _envMeshes;

        public EnvTopoSelectionProvider(IRevitView revitView)
        {
            _revitView = revitView;
        }

        public void Start(UIApplication uiApplication, Element elem)
        {
            Initialise(uiApplication, elem);

            // The group lets every transaction made while picking and building be undone together
            // by RollBack, or merged into one undo step by Assimilate.
            using (var transactionGroup = new TransactionGroup(_doc))
            {
                transactionGroup.Start("EnvTopo actions");
                StartSingleSelectionLoop();
                // Since && binds tighter than ||, this rolls back on Cancel, or when the window
                // was closed while the view reports it is not finished.
                if (CurrentState.Action == Action.Cancel || IsWindowShowen() is false && _revitView.IsFinished() is false)
                {
                    transactionGroup.RollBack();
                    return;
                }
                DrawMesh();
                // Deletion comes after the shape is built, inside the same group, so a rollback
                // would restore both.
                DeleteElement(elem);
                transactionGroup.Assimilate();
            }
        }

        private void DrawMesh()
        {
            _previewCreator.BuildDirectShape();
        }

        private void DeleteElement(Element elem)
        {
            if (elem == null) return;
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Deleting EnvTopo element");
                _doc.Delete(elem.Id);
                transaction.Commit();
            }
        }

        private void StartSingleSelectionLoop()
        {
            // Each pass waits for one pick; the loop ends once the window is closed or its state
            // reads Cancel or Finish; a Cancel, or a window closed without Finish, draws nothing.
            while (StartSingleSelection() is false)
            {
            }
        }

        private bool StartSingleSelection()
        {
            // A closed window ends the loop even while the state still asks for a selection.
            if (IsWindowShowen() is false) return true;
            switch (CurrentState.Action)
            {
                case Action.Cancel:
                    return true;
                case Action.Finish:
                    return true;
                case Action.StartSelection:
                    StartSelection();
                    return false;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        private bool IsWindowShowen()
        {
            return _revitView.IsShown();
        }


        private void StartSelection()
        {
            try
            {
                // Escape or any other failure in PickObject throws; the empty catch swallows it,
                // so the loop asks again based on the window state.
                var point = _uiDoc.Selection.PickObject(ObjectType.PointOnElement, "Select points for net").GlobalPoint;
                ProceedPoint(point);
            }
            catch
            {
                //Если нажали escape - значит отменилось действие
            }
        }

        /// <summary>
        /// A pick matching a stored point removes that point, and any other pick is added; true
        /// only when a sub-mesh accepted the change.
        /// </summary>
        private bool ProceedPoint(XYZ point)
        {
            var existingPoint = GetExistingPoint(point);
            if (existingPoint is null)
            {
                return AddPoint(point);
            }

            return DeletePoint(existingPoint);
        }

        private bool DeletePoint(XYZ existingPoint)
        {
            // The stored point is used rather than the new pick, so the sub-mesh and _points get
            // back the same coordinates they were given.
            EnvMesh envMesh = _envMeshes.FirstOrDefault(x => x.IsPointInside(existingPoint));
            if (envMesh is null)
                return false;
            if (envMesh.DeletePoint(existingPoint) is false)
                return false;
            _points.Remove(existingPoint);
            return true;
        }

        private bool AddPoint(XYZ point)
        {
            // Only the first piece that reports the point inside gets it, and _points grows only
            // after that piece accepts it.
            EnvMesh envMesh = _envMeshes.FirstOrDefault(x => x.IsPointInside(point));
            if (envMesh is null)
                return false;
            if (envMesh.AddPoint(point) is false)
                return false;
            _points.Add(point);
            return true;
        }

        private XYZ GetExistingPoint(XYZ point)
        {
            // Compares plan position only: stored (0,0,5) and pick (1,1,0) are about 1.41 apart
            // and match, while pick (2,0,0) is exactly 2 from (0,0,0) and counts as new.
            return _points.FirstOrDefault(x => FlatPoint(x).DistanceTo(FlatPoint(point)) < 2);
        }

        private XYZ FlatPoint(XYZ point)
        {
            return new XYZ(point.X, point.Y, 0);
        }

        private void Initialise(UIApplication uiApplication, Element element)
        {
            _uiApp = uiApplication;
            // Reset on each Start, so no picks carry over from an earlier session.
            _points = new List<XYZ>();
            _doc = uiApplication.ActiveUIDocument.Document;
            // Only the first Mesh in the element's geometry is used; a null element gives a null
            // mesh.
            var mesh = element?.get_Geometry(new Options()).FirstOrDefault(x => x is Mesh);
            var envMesh = new EnvMesh(mesh as Mesh, new MinDistanceBetweenPoints().Value);
            _previewCreator = new PreviewCreator();
            _envMeshes = envMesh.Divide(16);
            _uiDoc = uiApplication.ActiveUIDocument;
            _previewCreator.Init(_doc, _envMeshes);
        }
    }
}
