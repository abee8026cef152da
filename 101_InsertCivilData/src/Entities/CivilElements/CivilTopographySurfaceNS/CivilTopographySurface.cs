/*
 * Reads a topography from the XML file behind a LinkElement and builds a Revit TopographySurface
 * from it. The constructor loads the file and finds the LandXml node whose name matches the
 * element's type. It reads indexed P points and merges points that coincide in X and Y. It then
 * turns F faces into triangle facets and compacts the point list and facet indices together;
 * IsValid records whether this succeeded. Create passes the compacted points and facets to
 * TopographySurface.Create, sets material and type name, and marks the new element. GetBoundingBox
 * reports the extent of the kept points.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using InsertCivilData.Entities.Storages.LinkElementMarkStorageNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.IoC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Name = InsertCivilData.Common.SystemNames.Node;
using Attribute = InsertCivilData.Common.SystemNames.NodeAttribute;

namespace InsertCivilData.Entities.CivilElements.CivilTopographySurfaceNS
{
    internal class CivilTopographySurface
    {
        #region Private fields

        /// <summary>
        /// Half-width of the XY search box around each point in GetDistinctPointsWithIndex; it only
        /// narrows candidates before the much tighter exact distance check.
        /// </summary>
        private double _rectangleTolerance = 0.001;
        /// <summary>
        /// XY distance below which two points count as one; used both when merging input points
        /// and, through the comparer, when rejecting facets whose corners coincide.
        /// </summary>
        private double _pointsInPlaneTolerance = 0.00000001;
        /// <summary>
        /// Remains unassigned when no topography node is found, because the constructor returns
        /// first; Create reads it only after checking IsValid.
        /// </summary>
        private readonly ElementId _matId;
        /// <summary>
        /// Compacted vertex list passed to TopographySurface.Create; its order matches the
        /// renumbered indices in _facets.
        /// </summary>
        private IList<XYZ> _points;
        private IList<PolymeshFacet> _facets;
        private IXmlNodeValuesExtractor _xmlNodeValuesExtractor;
        private IXmlCoordinateTransformer _xmlCoordinateTransformer;
        private readonly string _name;

        /// <summary>
        /// Maps the XML index of a merged-away point to the index of the earlier point it coincides
        /// with; filled by GetDistinctPointsWithIndex and read by GetFacets, so merging must run
        /// first.
        /// </summary>
        private Dictionary<int, int> _substitutePositionDictionary;
        /// <summary>
        /// Indexed by the XML i attribute, with null in each slot that had no point or whose point
        /// was merged.
        /// </summary>
        private IList<XYZ> _allPoints;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Services are resolved first because GetTopographyNodeByName already needs the extractor.
        /// An unreadable file or no matching node leaves IsValid false and _name null.
        /// </summary>
        public CivilTopographySurface(LinkElement linkElement)
        {
            InitVariables(); 
            
            // Set before the early return, so it is available even on an invalid surface.
            CoordinateSystem = linkElement.CoordinateSystem;
            XmlNode topographyNode = GetTopographyNodeByName(linkElement);
            if (topographyNode == null)
            {
                return;
            }
            // With no material this falls back to InvalidElementId, and Create then leaves the
            // material parameter alone.
            _matId = linkElement.Material?.Id ?? ElementId.InvalidElementId;
            _name = GetName(linkElement);

            IsValid = InitPointsAndFacets(topographyNode);
        }
        
        #endregion

        #region Public properties

        public CoordinateSystem CoordinateSystem { get; }
        public bool IsValid { get; }

        #endregion


        /// <summary>
        /// The link element's name becomes the surface type name only when CommentStatus is Single;
        /// otherwise an empty string is written.
        /// </summary>
        private string GetName(LinkElement linkElement)
        {
            if (linkElement.CommentStatus == CommentStatus.Single)
            {
                return linkElement.Name;
            }

            return string.Empty;
        }


        /// <summary>
        /// Only the first Model, and its first Points and first Faces children, are used; a missing
        /// one, or a Points node with no indexed P children, returns false. Order matters: merging
        /// fills the substitute map, GetPoints sizes the slot list, GetFacets checks indices
        /// against it, and RenumberFacets compacts.
        /// </summary>
        private bool InitPointsAndFacets(XmlNode topographyNode)
        {
            var model = _xmlNodeValuesExtractor.GetChildNodesByName(topographyNode, Name.Model);
            XmlNode firstModel = model.FirstOrDefault();
            if (firstModel == null)
            {
                return false;
            }

            var points = _xmlNodeValuesExtractor.GetChildNodesByName(firstModel, Name.Points);
            XmlNode firstNode = points.FirstOrDefault();
            if (firstNode == null)
            {
                return false;
            }
            var faces = _xmlNodeValuesExtractor.GetChildNodesByName(firstModel, Name.Faces);
            XmlNode firstFaces = faces.FirstOrDefault();
            if (firstFaces == null)
            {
                return false;
            }
            
            var pointsDict = GetPointsWithIndex(firstNode);
            if (pointsDict.Count == 0)
            {
                return false;
            }
            var distinctPoints = GetDistinctPointsWithIndex(pointsDict);
            _allPoints = GetPoints(distinctPoints);
            _facets = GetFacets(firstFaces,_allPoints);
            // Gaps in the index range and merged-away indices stay null in _allPoints; they are
            // left out of _points here and facet indices are renumbered to match.
            _facets = RenumberFacets(_facets, _allPoints);
            _points = _allPoints.Where(x => x != null).ToList();

            return true;
        }

        private IList<XYZ> SubstituteNulls(IList<XYZ> points)
        {
            return points.Select((s, index) => s ?? XYZ.Zero).ToList();
        }

        /// <summary>
        /// Each non-null slot gets the next compact index and each null slot gets -1. Example:
        /// slots [a, null, b, c] give [0, -1, 1, 2], so facet (0, 2, 3) becomes (0, 1, 2).
        /// GetFacets has already dropped facets touching null slots.
        /// </summary>
        private IList<PolymeshFacet> RenumberFacets(IList<PolymeshFacet> facets, IList<XYZ> allPoints)
        {
            var newIndices = new int[allPoints.Count];
            int next = 0;
            for (int i = 0; i < allPoints.Count; i++)
            {
                newIndices[i] = allPoints[i] != null ? next++ : -1;
            }
            return facets
                .Select(f => new PolymeshFacet(newIndices[f.V1], newIndices[f.V2], newIndices[f.V3]))
                .ToList();
        }

        /// <summary>
        /// F nodes whose IsHolly attribute is 1 are skipped, and a missing attribute counts as 0.
        /// Positions are deduplicated, mapped through the substitute map and deduplicated again, so
        /// a triangle whose corners merge is dropped. Example: positions 4, 7, 9 with 7 merged into
        /// 4 give 4, 4, 9, then 4, 9, and the face is skipped.
        /// </summary>
        private IList<PolymeshFacet> GetFacets(XmlNode faces,IList<XYZ> points)
        {
            List<int> finVertices;
            var resultFacets = new List<PolymeshFacet>();
            foreach (XmlNode facesChildNode in faces.ChildNodes)
            {
                if (facesChildNode.Name.Equals(Name.F))
                {
                    int isHolly = _xmlNodeValuesExtractor.GetIntAttributeByName(facesChildNode, Attribute.IsHolly)??0;
                    if (isHolly != 1)
                    {
                        //vertices include positions of points, where vertices one by one is 
                        //a part of faces coordinates.
                        List<int> positions = _xmlCoordinateTransformer.GetPositions(facesChildNode).Distinct().ToList();
                        if (positions.Count == 3)
                        {
                            finVertices = positions
                                .Select(s => 
                                    _substitutePositionDictionary.ContainsKey(s)
                                    ? _substitutePositionDictionary[s] : s)
                                .Distinct().ToList();
                            if (finVertices.Count == 3)
                            {
                                // An index past the end of the slot list, or one landing on a null
                                // slot, yields null and rejects the facet.
                                List<XYZ> facetPoints = finVertices.Select(s => s < points.Count ? points[s] : null).ToList();
                                if ((!facetPoints.Any(x => x == null)) && (CheckArePointsValid(facetPoints)))
                                {
                                    resultFacets.Add(
                                        new PolymeshFacet(finVertices[0], finVertices[1], finVertices[2]));
                                }
                            }
                        }
                    }
                }
            }
            return resultFacets;
        }

        /// <summary>
        /// Resolves a comparer on every call; the facet passes only if all three corners survive
        /// its distinct step at _pointsInPlaneTolerance.
        /// </summary>
        private bool CheckArePointsValid(List<XYZ> facetPoints)
        {
            var rtreeComparer = IoCContainer.ResolveMain<IRTreeXYZComparer>();
            var initialised =  rtreeComparer.InitialiseAndDistinct(facetPoints, _pointsInPlaneTolerance, true);
            return initialised.Count == 3;
        }

        private IList<XYZ> GetPoints(IList<PointWithIndex> pointsWithIndex)
        {
            // Array length is the highest index plus one, so indices 0, 2, 5 give six slots with
            // 1, 3 and 4 null. Max throws on an empty list, so the caller only passes a non-empty
            // one.
            XYZ[] result = new XYZ[pointsWithIndex.Max(s => s.Position) + 1];
            foreach (PointWithIndex item in pointsWithIndex)
            {
                // If two entries share a position, the later point takes the slot.
                result[item.Position] = item.Point;
            }

            return result.ToList();
        }

       /// <summary>
       /// P children without an i attribute are skipped. Duplicate i values are all kept here and
       /// resolved later in GetPoints.
       /// </summary>
       private IList<PointWithIndex> GetPointsWithIndex(XmlNode pointsNode)
       {
            var result = new List<PointWithIndex>();
            foreach (XmlNode childNode  in pointsNode.ChildNodes)
            {
                if (childNode.Name.Equals(Name.P))
                {
                    XYZ point;
                    int? index = _xmlNodeValuesExtractor.GetIntAttributeByName(childNode, Attribute.i);
                    if (index != null)
                    {
                        point = _xmlCoordinateTransformer.GetPlaneCoord(childNode);
                        result.Add(new PointWithIndex(index.Value, point));
                    }
                }
            }
            return result;
        }



         /// <summary>
         /// Keeps the first point at each XY location and maps each later point within
         /// _pointsInPlaneTolerance of it to that first point's index. Z is ignored, so points
         /// differing only in height merge. An index that is merged twice makes Dictionary.Add
         /// throw out of the constructor.
         /// </summary>
         private IList<PointWithIndex> GetDistinctPointsWithIndex(IList<PointWithIndex> pointsWithIndices)
         {
             var result = new List<PointWithIndex>();
             
             var tree = new RTree.RTree<PointWithIndex>();

             foreach (PointWithIndex pointWithIndex in pointsWithIndices)
             {
                 var point = pointWithIndex.Point;
                 var rectangle = GetRectangle(point);
                 var pointfound = tree.Intersects(rectangle).FirstOrDefault(x => FlatPoint(x.Point).DistanceTo(FlatPoint(pointWithIndex.Point))<_pointsInPlaneTolerance) ;
                 if (pointfound!=null)
                 {
                    _substitutePositionDictionary.Add(pointWithIndex.Position, pointfound.Position);
                 }
                 else
                 {
                     result.Add(pointWithIndex);
                     // Only kept points enter the tree, so later points are compared only against
                     // first occurrences.
                     tree.Add(rectangle, pointWithIndex);
                 }
             }

             return result;
         }


        private XYZ FlatPoint(XYZ point)
        {
            return new XYZ(point.X,point.Y,0);
        }


         /// <summary>
         /// All boxes share the Z range 0 to 1, so the tree search depends only on X and Y;
         /// coordinates are cast to float for the RTree.
         /// </summary>
         private RTree.Rectangle GetRectangle(XYZ point)
         {
             return new RTree.Rectangle(
                 (float)(point.X - _rectangleTolerance),
                 (float)(point.Y - _rectangleTolerance),
                 (float)(point.X + _rectangleTolerance),
                 (float)(point.Y + _rectangleTolerance),
                 0,
                 1);
         }
        
        private void InitVariables()
        {
            _xmlNodeValuesExtractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
            _xmlCoordinateTransformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
            _points = new List<XYZ>();
            _facets = new List<PolymeshFacet>();
            _substitutePositionDictionary = new Dictionary<int, int>();
        }
        /// <summary>
        /// Searches the LandXml children of the root's Mat nodes and takes the first whose name
        /// attribute equals linkElement.Type.
        /// </summary>
        private XmlNode GetTopographyNodeByName(LinkElement linkElement)
        {
            XmlDocument doc = GetXmlDoc(linkElement.FilePath);
            if (doc == null)
            {
                return null;
            }
            var rootNode = doc.DocumentElement?.ChildNodes;
            return _xmlNodeValuesExtractor
                .GetChildNodesByName(rootNode, Name.Mat).SelectMany(s => 
                    _xmlNodeValuesExtractor.GetChildNodesByName(s, Name.LandXml))
                .FirstOrDefault(x =>_xmlNodeValuesExtractor
                    .GetStringAttributeByName(x, Attribute.name).Equals(linkElement.Type));
        }
        
        /// <summary>
        /// Any load or parse exception returns null, which the constructor treats as no topography.
        /// </summary>
        private XmlDocument GetXmlDoc(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            var doc = new XmlDocument();
            try
            {
                doc.Load(path);
                return doc;
            }
            catch
            {
                return null;
            }
        }

        private IList<XYZ> GetFinPoints(Dictionary<int, XYZ> pointsDict)
        {
            return pointsDict.Select(s => s.Value).ToList();
        }
        
        private IList<PolymeshFacet> GetFinFacets(IList<PolymeshFacet> facets, Dictionary<int, XYZ> pointsDict)
        {
            var dictPointToFinPosition = _points
                .Select((s, index) => (s, index))
                .ToDictionary(x => x.s, y => y.index);

            return facets
                .Select(s => 
                    ReNumberPoints(s, dictPointToFinPosition, pointsDict))
                .Where(x => x!=null).Where(IsFacetValid)
                .ToList();
        }

        private bool IsFacetValid(PolymeshFacet facet)
        {
            var points = facet.GetVertices().Select(s => _points[s])
                .Select(SetElevation).ToList();
            foreach (XYZ firstPoint in points)
            {
                foreach (XYZ secondPoint in points)
                {
                    if (firstPoint != secondPoint)
                    {
                        //Предельное отклонение точки
                        if (SetElevation(firstPoint).DistanceTo(SetElevation(secondPoint))<_pointsInPlaneTolerance)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        private XYZ SetElevation(XYZ point)
        {
            return new XYZ(point.X,point.Y, 0);
        }

        private PolymeshFacet ReNumberPoints(PolymeshFacet polymeshFacet,
            Dictionary<XYZ, int> dictPointToFinPosition, Dictionary<int, XYZ> pointsDict)
        {
            var newPosition =  polymeshFacet.GetVertices().
                Select(s => ReNumberVertice(s,dictPointToFinPosition, pointsDict))
                .Where(x => x.HasValue).Select(s=>s.Value)
                .Distinct().ToList();
            if (newPosition.Count != 3)
            {
                return null;
            }
            return new PolymeshFacet(newPosition[0], newPosition[1], newPosition[2]);
        }
        
        private int? ReNumberVertice(int position, Dictionary<XYZ, int> dictPointToFinPosition,
            Dictionary<int, XYZ> pointsDict)
        {
            if (!pointsDict.ContainsKey(position))
            {
                return null;
            }
            XYZ point = pointsDict[position];
            if (!dictPointToFinPosition.ContainsKey(point))
            {
                return null;
            }
            return dictPointToFinPosition[point];
        }
        
        private Dictionary<int, XYZ> GetPoints(XmlNode pointsNode)
        {
            var result = new Dictionary<int, XYZ>();
            foreach (XmlNode childNode  in pointsNode.ChildNodes)
            {
                if (childNode.Name.Equals(Name.P))
                {
                    int? index = _xmlNodeValuesExtractor.GetIntAttributeByName(childNode, Attribute.i);
                    if (index != null)
                    {
                        XYZ point = _xmlCoordinateTransformer.GetPlaneCoord(childNode);
                        if (!result.ContainsKey(index.Value))
                        {
                            result.Add(index.Value,point);
                        }
                    }
                }
            }

            return result;
        }

        private IList<PolymeshFacet> GetIniFacets (XmlNode faces)
        {
            var result = new List<PolymeshFacet>();
            foreach (XmlNode facesChildNode in faces.ChildNodes)
            {
                if (facesChildNode.Name.Equals(Name.F))
                {
                    int isHolly = _xmlNodeValuesExtractor.GetIntAttributeByName(facesChildNode, Attribute.IsHolly)??0;
                    if (isHolly != 1)
                    {
                        //vertices include positions of points, where vertices one by one is 
                        //a part of faces coordinates.
                        List<int> facets = _xmlCoordinateTransformer.GetPositions(facesChildNode).Distinct().ToList();
                        if (facets.Count == 3)
                        {
                            result.Add(new PolymeshFacet(facets[0],facets[1],facets[2] ));      
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// An invalid surface yields a single InvalidElementId, while an exception during creation
        /// yields an empty list, so callers can tell the two apart. On success the surface is
        /// marked through the link element mark storage and its Id is returned.
        /// </summary>
        public IList<ElementId> Create(Document doc)
        {
            if (!IsValid)
            {
                return new List<ElementId> {ElementId.InvalidElementId};
            }
            
            try
            {
                // Uses _points without nulls; facet indices were renumbered to match positions.
                var topographySurface = TopographySurface.Create(doc, _points, _facets);
                if (!_matId.Equals(ElementId.InvalidElementId))
                {
                    topographySurface.get_Parameter(BuiltInParameter.TOPOGRAPHY_MATERIAL)?.Set(_matId);
                }
                topographySurface?.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_NAME)?.Set(_name);
                var markStorage = IoCContainer.ResolveMain<ILinkElementMarkStorage>();
                markStorage.Mark(topographySurface);
                return new List<ElementId> { topographySurface.Id };
            }
            catch
            {
                return new List<ElementId>();
            }
            
        }
        private void WriteFacets(IList<PolymeshFacet> facets)
        {
            using (StreamWriter writer = File.CreateText("C:/1/svwt/Facets.txt"))
            {
                foreach (PolymeshFacet polymeshFacet in facets)
                {
                    writer.WriteLine($"{polymeshFacet.V1} , {polymeshFacet.V2} , {polymeshFacet.V3}");
                }
            }
        }

        private void WritePoints(IList<XYZ> points)
        {
            using (StreamWriter writer = File.CreateText("C:/1/svwt/Points.txt"))
            {
                foreach (XYZ polymeshPoint in points)
                {
                    writer.WriteLine($"{polymeshPoint.X:G} , {polymeshPoint.Y:G} , {polymeshPoint.Z:G}");
                }
            }
        }

        /// <summary>
        /// Spans the non-null slots of _allPoints, which hold the same points as _points. IsValid
        /// guarantees at least one point, so Min and Max do not throw. The local max holds the
        /// per-axis minima and becomes Min; min holds the maxima.
        /// </summary>
        public BoundingBoxXYZ GetBoundingBox()
        {
            if (!IsValid)
            {
                return null;
            }

            var points = _allPoints.Where(x => x != null).ToList();
            var minX = points.Min(s => s.X);
            var minY = points.Min(s => s.Y);
            var minZ = points.Min(s => s.Z);

            var maxX = points.Max(s => s.X);
            var maxY = points.Max(s => s.Y);
            var maxZ = points.Max(s => s.Z);

            XYZ max = new XYZ(minX, minY, minZ);
            XYZ min = new XYZ(maxX, maxY, maxZ);
            
            return new BoundingBoxXYZ()
            {
                Min = max,
                Max = min
            };
        }
    }
}
