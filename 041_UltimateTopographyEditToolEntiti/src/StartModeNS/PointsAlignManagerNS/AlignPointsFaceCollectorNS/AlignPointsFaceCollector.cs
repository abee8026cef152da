/*
 * Returns the group of faces nearest a picked point. The picked element's faces are split into
 * connected runs, and each run is then grouped by the orientation of its normal. The groups are
 * cached per element, so later picks on the same element reuse them. Init must run before
 * GetFaces, because it creates the cache and sets the document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Common.Extensions;
using UltimateTopographyEditTool.Entities.FacesAdderNS.ConnectFaceSorterNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.AlignPointsFaceCollectorNS
{
    internal class AlignPointsFaceCollector : IAlignPointsFaceCollector
    {
        private readonly IFaceCollector _faceCollector;
        private readonly IConnectFaceSorter _connectFaceSorter;
        /// <summary>
        /// Cache of face groups, created fresh by each Init call.
        /// </summary>
        private Dictionary<Reference, IList<List<Face>>> _dict;
        private Document _doc;

        public AlignPointsFaceCollector(IFaceCollector faceCollector, IConnectFaceSorter connectFaceSorter)
        {
            _faceCollector = faceCollector;
            _connectFaceSorter = connectFaceSorter;
        }

        public void Init(Document doc)
        {
            _dict = new Dictionary<Reference, IList<List<Face>>>();
            _doc = doc;
        }

        public IList<Face> GetFaces(Reference reference)
        {
            var setOfFaces = GetSetOfFaces(reference);
            return GetNearestSet(setOfFaces, reference);
        }

        private IList<Face> GetNearestSet(IList<List<Face>> setOfFaces, Reference reference)
        {
            // The group whose closest face lies nearest the picked point wins; if no groups exist,
            // the result is null.
            return setOfFaces.OrderBy(x => DistanceToSet(x, reference.GlobalPoint)).FirstOrDefault();
        }

        private double DistanceToSet(List<Face> faces, XYZ point)
        {
            return faces.Select(s =>
            {
                var intersectionResult = s.Project(point);
                // A face the point cannot be projected onto scores double.MaxValue, so it ranks
                // last. The group's distance is the smallest face distance.
                return intersectionResult == null ? double.MaxValue : intersectionResult.XYZPoint.DistanceTo(point);
            }).OrderBy(x => x).FirstOrDefault();
        }

        private IList<List<Face>> GetSetOfFaces(Reference reference)
        {
            var setOfFaces = GetCurrent(reference);
            if (setOfFaces is null)
            {
                setOfFaces = CreateNew(reference);
            }

            return setOfFaces;
        }

        private IList<List<Face>> CreateNew(Reference reference)
        {
            var faces = _faceCollector.Get(reference, _doc);
            var sortedByConnection = _connectFaceSorter.SortByConnection(faces);
            var sm = sortedByConnection.SelectMany(GroupFacesByNormal).Select(s => s.ToList()).ToList();
            // Lookups later match keys with CompareReferences rather than Reference equality.
            _dict.Add(reference, sm);
            return sm;
        }

        private IList<List<Face>> GetCurrent(Reference reference)
        {
            // Linear scan over the cache; when nothing matches, the default pair yields a null
            // Value, which triggers CreateNew.
            return _dict.FirstOrDefault(x => CompareReferences(x.Key, reference)).Value;
        }

        private bool CompareReferences(Reference reference1, Reference reference2)
        {
            // References match when both element id and linked element id are equal, so different
            // picks on one element share one cache entry.
            if (reference1.ElementId.Equals(reference2.ElementId))
            {
                return reference1.LinkedElementId.Equals(reference2.LinkedElementId);
            }

            return false;
        }

        private IList<IGrouping<NormalOrientation, Face>> GroupFacesByNormal(IList<Face> faces)
        {
            return faces.GroupBy(GetNormalOrientation).ToList();
        }

        private NormalOrientation GetNormalOrientation(Face face)
        {
            // Only the Z component of the normal at the face's UV origin decides its group.
            return face.ComputeNormal(UV.Zero).Z.GetNormalOrientation();
        }
    }
}
