/*
 * Declares the enums and internal interfaces that the converter's services are written against;
 * only signatures appear here, with no implementations. The types describe one route from a floor
 * to boundary loops: IRuleFactory supplies a FloorMode, IFloorStrategyFactory turns a Floor plus
 * that mode into an ICurveLoopProvider, and that provider returns the floor's CurveLoops. The
 * other interfaces cover point deduplication, sampling distances from points to faces, resolving a
 * toposolid type from a host type, copying dimensions, openings and view overrides between two
 * elements, posting failure warnings, and translating keys into text.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

/// <summary>
/// Each of the four enums gives its two members the explicit values 0 and 1.
/// </summary>
internal enum FloorGroupKind {
    SpecificLevel = 0,
    AsFloor = 1,
}
internal enum LevelGroupKind {
    Level = 0,
    Other = 1,
}
internal enum GroupKind {
    Type = 0,
    Other = 1,
}
internal enum ElementGroupKind {
    SpecificType = 0,
    AsFloor = 1,
}


internal interface IThreadBound {
bool IsReady();

object GetState();

void ResetState();

}

internal interface IHolderMarker {
void Refresh();

}

internal interface CurveFilter {
System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> Deduplicate(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points, System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> otherPoints, bool flag, double tolerance);

}

internal interface CommandHelper {
bool ValidateLevelPresence(Autodesk.Revit.DB.Document document);

}

/// <summary>
/// The result is a list of nullable doubles, so an entry can hold no value.
/// </summary>
internal interface ElevationSampler {
System.Collections.Generic.IList<double?> CalculateFaceDistances(System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ> points, System.Collections.Generic.IList<Autodesk.Revit.DB.Face> faces);

}

internal interface IRibbonBuilder {
void RegisterFailure();

void PostWarning(Autodesk.Revit.DB.Document document);

}

/// <summary>
/// Registration takes the UIControlledApplication, which Revit hands to an external application
/// when it starts up, while posting takes a Document and the ElementIds the warning concerns.
/// </summary>
internal interface ExternalApplicationBase {
void RegisterFailureDefinition(Autodesk.Revit.UI.UIControlledApplication application);

void PostFailureWarning(Autodesk.Revit.DB.Document document, System.Collections.Generic.IList<Autodesk.Revit.DB.ElementId> elementIds);

}

internal interface ILocalizer {
void Initialize();

string Translate2(FloorToToposolidConverter.Entities.MultilangManagerNS.MultiLangKey key);

}

internal interface IRuleFactory {
FloorMode GetFloorMode();

}

internal interface ICurveLoopProvider {
System.Collections.Generic.IList<Autodesk.Revit.DB.CurveLoop> GetCurveLoops(Autodesk.Revit.DB.Floor floor);

}

/// <summary>
/// The returned provider is chosen from both the floor and the FloorMode, so the same floor can
/// yield a different loop provider under another mode.
/// </summary>
internal interface IFloorStrategyFactory {
ICurveLoopProvider CreateStrategy(Autodesk.Revit.DB.Floor floor, FloorMode mode);

}

internal interface DimensionCopierBase {
void CopyDimensions(Autodesk.Revit.DB.Element source, Autodesk.Revit.DB.Element target);

}

internal interface TypeIdResolver {
Autodesk.Revit.DB.ElementId GetOrCreateToposolidType(Autodesk.Revit.DB.HostObjAttributes hostType);

}

internal interface HostLocator {
void LocateHosts(Autodesk.Revit.DB.Transaction transaction);

}

internal interface ElementComparer {
void Compare(Autodesk.Revit.DB.Element first, Autodesk.Revit.DB.Element second);

}

internal interface GeometryCombiner {
System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> GetCurves(Autodesk.Revit.DB.Toposolid toposolid);

}

internal interface CacheService {
void Reset();

void UpdateOpenings(Autodesk.Revit.DB.Element source, Autodesk.Revit.DB.Element target);

}

internal interface ElementCopier {
void Copy(Autodesk.Revit.DB.Element source, Autodesk.Revit.DB.Element target);

}

internal interface CopierBase {
void Copy(Autodesk.Revit.DB.Element source, Autodesk.Revit.DB.Element target);

}

internal interface IOverrideCopier {
void CopyViewOverrides(Autodesk.Revit.DB.Element source, Autodesk.Revit.DB.Element target);

}
