/*
 * Bundles what is needed to create curbs: the document, a railing type id, the curves to follow,
 * and a bound flag. The type's profile info is looked up once, at construction.
 */
using System.Collections.Generic;
using PasteCurb.Common.RailingTypeManagerNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace PasteCurb.Common.DTOClasses
{
    public class CurbCreationInfo
    {
        private readonly Document _doc;
        private readonly ElementId _typeId;
        private readonly IList<CurbCurve> _curbCurves;
        private readonly ProfileInfo _profileInfo;
        private readonly bool _isBound;
        public CurbCreationInfo(Document doc, ElementId typeId, IList<CurbCurve> curbCurves, bool isBound)
        {
            _doc = doc;
            _typeId = typeId;
            _curbCurves = curbCurves;
            // This must run after _doc and _typeId are set, because GetProfileInfo reads them
            // through Doc and TypeId.
            _profileInfo = GetProfileInfo();
            _isBound = isBound;
        }

        public Document Doc => _doc;
        public ElementId TypeId => _typeId;
        public IList<CurbCurve> CurbCurves => _curbCurves;
        public ProfileInfo ProfileInfo => _profileInfo;
        public bool IsBound => _isBound;

        private ProfileInfo GetProfileInfo()
        {
            // If the element is not a RailingType, the cast yields null, and that null is what
            // goes to RailingTypeManager.GetInfo.
            return RailingTypeManager.GetInfo(Doc.GetElement(TypeId) as RailingType);
        }
    }
}
