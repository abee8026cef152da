/*
 * Given a picked reference, finds the chain of curves in the filtered "fake" elements that touch
 * end to end, starting from the curve nearest the picked point. Create reads the document from the
 * current state, maps each element curve to a Reference of its element, and hands the curves to
 * CollectAllConnected. That method picks the start curve with a point query on an R-tree, then
 * FindConnectedCurve walks outward through curves whose endpoints lie within Tolerance of each
 * other. The shared _doc and _rTree fields are overwritten on each call, so each step reads the
 * value set just before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
#pragma warning disable CS8602, CS8604


namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoriesFactoryNS
{
    internal class CadFakeConnectedElementFactory : IConnectedElementFactory
    {
        private readonly ICurrentState _currentState;
        private readonly ICadFakeElementStorage _cadFakeElementStorage;
        private Document _doc;
        /// <summary>
        /// Rebuilt by CollectAllConnected and again by FindConnectedCurve; GetPossibleCurves
        /// queries whichever tree was built last.
        /// </summary>
        private RTree<Curve> _rTree;
        /// <summary>
        /// Largest gap between two endpoints, in the curves' own length units, that still counts as
        /// a connection.
        /// </summary>
        private const double Tolerance = 0.1;
        
        public CadFakeConnectedElementFactory(ICurrentState currentState, ICadFakeElementStorage cadFakeElementStorage)
        {
            _currentState = currentState;
            _cadFakeElementStorage = cadFakeElementStorage;
        }

        /// <summary>
        /// Returns the picked reference as the first list and, when the chain holds at least two
        /// curves, a second list with one element reference per chained curve. An element that
        /// gives several chained curves appears that many times.
        /// </summary>
        public IList<List<Reference>> Create(Reference reference)
        {
            var connectedElements = new List<List<Reference>> { new List<Reference> { reference } };
            // Must be set before CollectAllCurvesWithReferences, which builds its collector from
            // _doc.
            _doc = _currentState.Document;
            var curvesDictionary = CollectAllCurvesWithReferences();
            var curveList = curvesDictionary.Select(s => s.Key).ToList();
            var referencePoint = reference.GlobalPoint;
            var connectedCurves = CollectAllConnected(curveList, referencePoint);
            
            // A chain of one is only the start curve, so no second list is added.
            if (connectedCurves.Count > 1)
            {
                connectedElements.Add(connectedCurves.Select(s => curvesDictionary[s]).ToList());
            }
            
            // Drops null entries from both lists, including a null picked reference.
            return connectedElements.Select(s => s.Where(x => x != null).ToList()).ToList();
        }

        private IList<Curve> CollectAllConnected(IList<Curve> curves, XYZ point)
        {
            if (!curves.Any()) return new List<Curve>();

            var totalCurves = new List<Curve>(curves);

            // The point is padded into a small box, and both intersecting and containing boxes are
            // gathered. The curve geometrically closest to the point wins among them.
            _rTree = CollectRTree(curves.ToList());
            
            var pointRectangle = GetRectangleFromPoints(new List<XYZ>{point});
            var currentCurve = _rTree.Intersects(pointRectangle).Union(_rTree.Contains(pointRectangle)).ToList()
                .OrderBy(x => x.Distance(point)).FirstOrDefault();
            if (currentCurve == null)
            {
                return new List<Curve>();
            }
            // The start curve is left out of the tree built in FindConnectedCurve, so it never
            // shows up as its own neighbour.
            var otherCurves = totalCurves.Except(new List<Curve>{currentCurve}).ToList();
            var listFromEnd = FindConnectedCurve(currentCurve, otherCurves);
            return listFromEnd.ToList();
        }

        /// <summary>
        /// Depth-first flood fill. The chain starts with mainCurve, and every curve popped from the
        /// stack is searched for neighbours sharing an endpoint.
        /// </summary>
        private IList<Curve> FindConnectedCurve(Curve mainCurve, IList<Curve> curveList)
        {
            _rTree = CollectRTree(curveList.ToList());
            var chain = new HashSet<Curve> { mainCurve };
            var stack = new Stack<Curve>();
            stack.Push(mainCurve);
            while (stack.Count > 0)
            {
                var currentCurve = stack.Pop();
                // Unbound or closed curves are neither expanded nor added. If mainCurve is one of
                // these, the chain holds only mainCurve.
                if (!currentCurve.IsBound || currentCurve.IsClosed)
                    continue;
                chain.Add(currentCurve);
                var enpoints = currentCurve.Tessellate();
                // The box spans the whole tessellated curve, not just its ends. It only narrows
                // the candidates, and the endpoint checks below decide the match.
                var startRectangle = GetRectangleFromPoints(enpoints);
                var possibleCurves = GetPossibleCurves(startRectangle).Except(new List<Curve>{currentCurve}).Where(curve => curve.IsClosed != true)
                    .ToList().Where(possibleConnectedCurve =>
                    {
                        if (!possibleConnectedCurve.IsBound)
                            return false;
                        // All four start/end pairings are tested, so a neighbour matches whatever
                        // its direction.
                        if (possibleConnectedCurve.GetEndPoint(0)
                            .DistanceTo(currentCurve.GetEndPoint(0)) < Tolerance)
                        {
                            return true;
                        }

                        if (possibleConnectedCurve.GetEndPoint(1)
                            .DistanceTo(currentCurve.GetEndPoint(1)) < Tolerance)
                        {
                            return true;
                        }

                        if (possibleConnectedCurve.GetEndPoint(0)
                            .DistanceTo(currentCurve.GetEndPoint(1)) < Tolerance)
                        {
                            return true;
                        }

                        if (possibleConnectedCurve.GetEndPoint(1)
                            .DistanceTo(currentCurve.GetEndPoint(0)) < Tolerance)
                        {
                            return true;
                        }

                        return false;
                    });
                // Curves already in the chain are not pushed again. A curve pushed twice before it
                // is popped still appears once, because the chain is a set.
                var curves = possibleCurves.ToList().Where(x => !chain.Contains(x));
                foreach (var curve in curves.ToList())
                {
                    stack.Push(curve);
                }
            }

            return chain.ToList();
        }

        private IList<Curve> GetPossibleCurves(Rectangle endRectangle)
        {
            return _rTree.Intersects(endRectangle).ToList();
        }

        private Rectangle GetRectangleFromCurve(Curve curve)
        {
            var tessellate = curve.Tessellate();
            return GetRectangleFromPoints(tessellate);
        }

        private RTree<Curve> CollectRTree(IList<Curve> curves)
        {
            var tree = new RTree<Curve>();
            foreach (var curve in curves)
            {
                var rect = GetRectangleFromCurve(curve);
                tree.Add(rect, curve);
            }

            return tree;
        }

        /// <summary>
        /// Axis-aligned box of the points, padded by ToleranceSize on every side. For example,
        /// points (0,0,0) and (2,1,0) with padding t give X from -t to 2+t, Y from -t to 1+t and Z
        /// from -t to t, narrowed to float.
        /// </summary>
        private Rectangle GetRectangleFromPoints(IList<XYZ> points)
        {
            var minX = points.Min(x=>x.X) - ConnectedElementFactory.ToleranceSize;
            var maxX = points.Max(x=>x.X) + ConnectedElementFactory.ToleranceSize;
            var minY = points.Min(x=>x.Y) - ConnectedElementFactory.ToleranceSize;
            var maxY = points.Max(x=>x.Y) + ConnectedElementFactory.ToleranceSize;
            var minZ = points.Min(x=>x.Z) - ConnectedElementFactory.ToleranceSize;
            var maxZ = points.Max(x=>x.Z) + ConnectedElementFactory.ToleranceSize;
            return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
        }

        private Dictionary<Curve,Reference> CollectAllCurvesWithReferences()
        {
            var filteredElements = CollectAllFakeElements();
            return GetCurvesFromElements(filteredElements);
        }

        private Dictionary<Curve, Reference> GetCurvesFromElements(IList<Element> fakeElements)
        {
            // Each curve becomes a dictionary key. Every curve from one element maps to the same
            // Reference.
            return fakeElements.SelectMany(s => GetCurvesWithReference(s)).ToDictionary(x => x.Item1,x => x.Item2);
        }

        private IList<(Curve,Reference)> GetCurvesWithReference(Element element)
        {
            // Only curves at the top level of the element's geometry are taken. Other geometry
            // objects are skipped.
            var curves = element.get_Geometry(new Options()).OfType<Curve>().ToList();
           
            var reference = new Reference(element);
            return curves.Select(s => (s,reference)).ToList();
        }

        private IList<Element> CollectAllFakeElements()
        {
            // The storage supplies the filter that decides which non-type elements count as fake
            // elements.
            var filter = _cadFakeElementStorage.GetFilter();
            return new FilteredElementCollector(_doc)
                .WhereElementIsNotElementType()
                .WherePasses(filter)
                .ToElements();
        }
    }
}
