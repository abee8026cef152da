/*
 * Given a picked reference, gathers the chain of curves that meet it end to end among the elements
 * chosen by the storage's filter. Create reads the document from the current state and maps every
 * curve of those elements to a Reference of its owning element. It then starts a search from the
 * curve nearest the picked point. An R-tree of padded bounding boxes narrows the candidate
 * neighbours, and an end-point test within Tolerance decides which of them join in a depth-first
 * walk.
 */
using Rectangle = RTree.Rectangle;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Entities.AddLinesNS.CadFakeElementStorageNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoriesFactoryNS
{
    internal class CadFakeConnectedElementFactory : IConnectedElementFactory
    {
        private readonly ICurrentState _currentState;
        private readonly ICadFakeElementStorage _cadFakeElementStorage;
        /// <summary>
        /// Set at the start of each Create call and read by CollectAllFakeElements, so it must be
        /// assigned before any curves are collected.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Shared spatial index. It is first built over all curves to find the start curve, then
        /// rebuilt without that curve before the walk; GetPossibleCurves queries whichever tree was
        /// built last.
        /// </summary>
        private RTree<Curve> _rTree;

        /// <summary>
        /// Distance in Revit internal length units. It pads every bounding box and is also the
        /// largest end-point gap that still counts as joined.
        /// </summary>
        private const double Tolerance = 0.1;
        public CadFakeConnectedElementFactory(ICurrentState currentState,ICadFakeElementStorage cadFakeElementStorage)
        {
            _currentState = currentState;
            _cadFakeElementStorage = cadFakeElementStorage;
        }

        /// <summary>
        /// Always returns a first list holding the input reference. A second list appears only when
        /// the walk finds two or more curves; curves of one element share a single Reference
        /// instance, so that list may repeat it.
        /// </summary>
        public IList<List<Reference>> Create(Reference reference)
        {
             var references=new List<List<Reference>>
             {
                 new List<Reference>{reference}
             };

            _doc = _currentState.Document;
            var curvesDictionary = CollectAllCurvesWithReferences();
            var curves = curvesDictionary.Select(s => s.Key).ToList();
            var globalPoint = reference.GlobalPoint;
            var endCurves = CollectAllConnected(curves, globalPoint);
            if (endCurves.Count > 1)
            {
                references.Add(endCurves.Select(s => curvesDictionary[s]).ToList());
            }

            // Drops null entries from every list before returning.
            return references
                .Select(s => s.Where(x => x != null).ToList())
                .ToList();
        }

        private IList<Curve> CollectAllConnected(IList<Curve> curves,XYZ point)
        {
            if (curves.Any() == false)
            {
                return new List<Curve>();
            }

            var localCurves = new List<Curve>(curves);
            _rTree = CollectRTree(curves.ToList());

            // A single point gives a box 0.2 wide around it; for example, (5,5,0) yields x and y
            // from 4.9 to 5.1.
            var rectangle = GetRectangleFromPoints(new List<XYZ> { point });
            // Curves whose padded boxes touch the point box are ranked by their true distance to
            // the point, and the nearest one becomes the start curve.
            var possibleCurve = _rTree.Intersects(rectangle).ToList()
                .Union(_rTree.Contains(rectangle).ToList())
                .OrderBy(x => x.Distance(point))
                .FirstOrDefault();

            if (possibleCurve == null)
            {
                return new List<Curve>();
            }

            // The start curve is left out of the new index so the walk never finds it as its own
            // neighbour.
            var restCurves = localCurves.Except(new List<Curve> { possibleCurve }).ToList();
            return FindConnectedCurve(possibleCurve, restCurves).ToList();

        }

         /// <summary>
         /// A curve joins the chain when it is popped, and its neighbours are pushed unless already
         /// in the chain, so a curve may be pushed twice while the HashSet keeps it once. The start
         /// curve is in the result even when it is closed or unbound and so never expanded.
         /// </summary>
         private IList<Curve> FindConnectedCurve(Curve mainCurve, IList<Curve> curveList)
        {
            var connectedChain = new HashSet<Curve>();
            var stack = new Stack<Curve>();
            connectedChain.Add(mainCurve);
            _rTree = CollectRTree(curveList.ToList());
            stack.Push(mainCurve);
            while (stack.Count > 0)
            {
                var currentCurve = stack.Pop();
                if (currentCurve.IsBound)
                {
                    if (currentCurve.IsClosed == false)
                    {
                        connectedChain.Add(currentCurve);
                        var points = currentCurve.Tessellate();
                        var rectangle = GetRectangleFromPoints(points);
                        // The box spans the whole tessellated curve plus Tolerance, so it finds
                        // any curve whose box overlaps anywhere along it. The end-point test below
                        // narrows these to real joins.
                        var possibleCurves = GetPossibleCurves(rectangle).Except(new List<Curve> { currentCurve });

                        var filteredCurves=possibleCurves
                                             .Where(x=>x.IsClosed==false)
                                             .ToList()
                                             .Where(possibleConnectedCurve =>
                                             {
                                                 if (possibleConnectedCurve.IsBound == false)
                                                 {
                                                     return false;
                                                 }

                                                 // Any of the four end pairings counts. With current
                                                 // (0,0,0)-(10,0,0) and candidate
                                                 // (10.05,0,0)-(10,5,0), the candidate's start lies
                                                 // 0.05 from the current end, under 0.1, so it joins.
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

                                                 if (possibleConnectedCurve.GetEndPoint(1)
                                                         .DistanceTo(currentCurve.GetEndPoint(0)) < Tolerance)
                                                 {
                                                     return true;
                                                 }

                                                 return possibleConnectedCurve.GetEndPoint(0)
                                                            .DistanceTo(currentCurve.GetEndPoint(1)) < Tolerance;
                                             });
                       

                        foreach (var possibleCurve in filteredCurves.ToList()
                                                                    .Where(x=>connectedChain.Contains(x)==false))
                        {
                            stack.Push(possibleCurve);
                        }
                    }
                }
            }

            return connectedChain.ToList();
        }

        private IList<Curve> GetPossibleCurves(Rectangle endRectangle)
        {
            return _rTree.Intersects(endRectangle).ToList();
        }

        private Rectangle GetRectangleFromCurve(Curve curve)
        {
            var points = curve.Tessellate();
            return GetRectangleFromPoints(points);
        }

        private RTree<Curve> CollectRTree(IList<Curve> curves)
        {
            var tree = new RTree<Curve>();
            foreach (var curve in curves)
            {
                var rectangle = GetRectangleFromCurve(curve);
                tree.Add(rectangle, curve);
            }

            return tree;
        }


        /// <summary>
        /// Pads the minimum and maximum of each axis by Tolerance and casts to float for the
        /// R-tree. An empty point list makes Min throw.
        /// </summary>
        private Rectangle GetRectangleFromPoints(IList<XYZ> points)
        {
            var minX = points.Min(x => x.X) - Tolerance;
            var maxX = points.Max(x => x.X) + Tolerance;
            var minY = points.Min(x => x.Y) - Tolerance;
            var maxY = points.Max(x => x.Y) + Tolerance;
            var minZ = points.Min(x => x.Z) - Tolerance;
            var maxZ = points.Max(x => x.Z) + Tolerance;
            return new Rectangle((float)minX, (float)minY, (float)maxX, (float)maxY, (float)minZ, (float)maxZ);
        }





        /// <summary>
        /// Keys are curves and values are the Reference of the owning element; ToDictionary throws
        /// if a curve key repeats.
        /// </summary>
        private Dictionary<Curve, Reference> CollectAllCurvesWithReferences()
        {
            var fakeElements = CollectAllFakeElements();
            return GetCurvesFromElements(fakeElements);
        }

        private Dictionary<Curve, Reference> GetCurvesFromElements(IList<Element> fakeElements)
        {
            return fakeElements
                .SelectMany(s => GetCurvesWithReference(s))
                .ToDictionary(x => x.Item1, x => x.Item2);
        }
        private IList<(Curve, Reference)> GetCurvesWithReference(Element element)
        {
            // Keeps only curves at the top level of the element's geometry under default options
            // and skips every other geometry object.
            var curves = element.get_Geometry(new Options()).OfType<Curve>().ToList();
            var reference = new Reference(element);
            return curves.Select(s => (s, reference)).ToList();
        }

        

        /// <summary>
        /// Collects the non-type elements in the current document that pass the storage's filter.
        /// </summary>
        private IList<Element> CollectAllFakeElements()
        {
            var filter = _cadFakeElementStorage.GetFilter();
            return new FilteredElementCollector(_doc)
                .WhereElementIsNotElementType()
                .WherePasses(filter)
                .ToElements();
        }
    }
}
