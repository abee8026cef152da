/*
 * Gathers what is needed to create a railing on a host: the document, host id, railing type,
 * profile side and the loop to follow, most of it taken from a CurbCreationInfo. The level is
 * resolved once in the constructor, so the host must already be in the document.
 */
using Autodesk.Revit.DB;
using PasteCurb.Common.Enumerations;

namespace PasteCurb.Common.DTOClasses
{
    public class RailingCreationOptions
    {
        private readonly Document _doc;
        private readonly ElementId _hostId;
        private readonly ElementId _typeId;
        private readonly ProfileSide _side;
        private readonly CurveLoop _curveLoop;

        private readonly ElementId _levelId;

        public RailingCreationOptions(CurbCreationInfo info, ElementId hostId, CurveLoop curveLoop)
        {
            _doc = info.Doc;
            _hostId = hostId;
            _typeId = info.TypeId;
            _side = info.ProfileInfo.Side;
            _curveLoop = curveLoop;
            _levelId = GetElementLevelId();
        }

        public Document Doc => _doc;

        public ElementId HostId => _hostId;

        public ElementId TypeId => _typeId;

        public ProfileSide ProfileSide => _side;

        public CurveLoop CurveLoop => _curveLoop;

        public ElementId LevelId => _levelId;

        private ElementId GetElementLevelId()
        {
            // Prefers the host's own level and falls back to the document-wide lookup only when
            // the host has InvalidElementId as its level.
            return GetHostLevelId()
                   ?? GetLowestLevelIdOfTheDocument();
        }

        private ElementId GetHostLevelId()
        {
            var levelId = Doc.GetElement(HostId).LevelId;
            if (!levelId.Equals(ElementId.InvalidElementId))
            {
                return levelId;
            }

            return null;
        }

        private ElementId GetLowestLevelIdOfTheDocument()
        {
            // Returns the first Level in collector order, which is not necessarily the lowest by
            // elevation.
            return new FilteredElementCollector(Doc)
                .OfClass(typeof(Level))
                .FirstElementId();
        }
    }
}
