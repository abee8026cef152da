/*
 * Holds the inputs for curb creation: the document, a railing type id, the curves with their hosts
 * and a bound flag. The railing type's profile is resolved once, in the constructor, through
 * RailingTypeManager.GetInfo.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using PasteCurb.Common.RailingTypeManagerNS;
using System.Collections.Generic;

namespace PasteCurb.Common.DTOClasses;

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
        // Must stay after _doc and _typeId are set, since GetProfileCurves reads Doc and TypeId.
        _profileInfo = GetProfileCurves();
        _isBound = isBound;
    }

    public Document Doc => _doc;

    public ElementId TypeId => _typeId;

    public IList<CurbCurve> CurbCurves => _curbCurves;

    public ProfileInfo ProfileInfo => _profileInfo;

    public bool IsBound => _isBound;

    private ProfileInfo GetProfileCurves()
    {
        // The cast gives null when the element is not a RailingType, and that null is passed on to
        // GetInfo.
        var railingType = Doc.GetElement(TypeId) as RailingType;
        return RailingTypeManager.GetInfo(railingType);
    }
}

/// <summary>
/// Pairs a curve with the element id of its host.
/// </summary>
public class CurbCurve
{
    private readonly ElementId _hostId;
    private readonly Curve _curve;

    public CurbCurve(ElementId hostId, Curve curve)
    {
        _hostId = hostId;
        _curve = curve;
    }

    public ElementId HostId => _hostId;
    public Curve Curve => _curve;
}
