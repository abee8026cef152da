/*
 * Reports which fields of two exported element snapshots differ, and supplies several Revit
 * helpers alongside. CompareObjects reads every public field of both snapshots by reflection and
 * passes each value pair through the overloaded Compare methods, which handle solids, curves and
 * point lists. A value is recorded whenever Compare returns false, keyed by field name, dictionary
 * key or parameter id, and the value recorded is the "after" one. ParameterUpdater builds a
 * DelegateUpdater-style updater, registers it with a filter trigger, and then enables or disables
 * it together with a handler on its observable collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.UI;
using static WallCastCreator.Observer;

/// <summary>
/// Holds no state besides IgnoredTypes, so one instance can be reused across comparisons.
/// </summary>
sealed class ObjectDiffer
{
    /// <summary>
    /// Only consulted for ParameterValueInfo fields; a field is skipped only when its declared type
    /// equals one of these types exactly, not a subclass.
    /// </summary>
    public List<Type> IgnoredTypes = new List<Type>();
    public ObjectDiffer()
    {


    }


    /// <summary>
    /// Returns a map from changed key to its new value; an empty map means nothing differed, or
    /// that either snapshot was null.
    /// </summary>
    public Dictionary<string, object> CompareObjects(LevelParameterExport.ElementExportInfo observerBefore, LevelParameterExport.ElementExportInfo observerAfter)
    {
        if (observerBefore == null || observerAfter == null)
        {
            return new Dictionary<string, object>();
        }

        Dictionary<string, object> changes = new Dictionary<string, object>();
        // Sorting by name makes fields, and so the insertion order of the results, deterministic.
        foreach (var variable in typeof(LevelParameterExport.ElementExportInfo).GetFields().OrderBy(k => k.Name))
        {
            var valueBefore = variable.GetValue(observerBefore);
            var valueAfter = variable.GetValue(observerAfter);

            if (valueBefore is Dictionary<string, object> dictBefore && valueAfter is Dictionary<string, object> dictAfter)
            {
                // Both dictionaries are copied in key order; the after copy is only indexed by
                // key, so its sorting does not affect the lookup.
                dictBefore = dictBefore.OrderBy(k => k.Key).ToDictionary(key => key.Key, value => value.Value);
                dictAfter = dictAfter.OrderBy(k => k.Key).ToDictionary(key => key.Key, value => value.Value);
                foreach (var item in dictBefore)
                {

                    // Every key in the before dictionary must also exist in the after dictionary,
                    // since the indexer throws KeyNotFoundException for a missing key.
                    object valueAfterit = dictAfter[item.Key];
                    // A null on either side is never reported, so a value that becomes null or
                    // stops being null goes unrecorded.
                    if (item.Value == null || valueAfterit == null)
                    {
                        continue;
                    }
                    bool differences = Compare(item.Value, valueAfterit);
                    if (!differences)
                    {
                        // Dictionary.Add throws if this key is already present, for example when a
                        // dictionary key matches a top-level field name added earlier.
                        changes.Add(item.Key, valueAfterit);
                    }
                }
            }

            else if (valueBefore is List<LevelParameterExport.ParameterValueInfo> geomBefore && valueAfter is List<LevelParameterExport.ParameterValueInfo> geomAfter)
            {
                foreach (var item in geomBefore)
                {
                    // Pairs entries by BuiltInParameterId; an entry with no partner in the after
                    // list is skipped, and only the first match is used when ids repeat.
                    var match = geomAfter.FirstOrDefault(k => item != null && k != null && item.BuiltInParameterId == k.BuiltInParameterId);
                    if (item == null || match == null)
                    { continue; }

                    // The field list is rebuilt on every iteration and then narrowed by
                    // filterByType when ignored types are set.
                    var properties = typeof(LevelParameterExport.ParameterValueInfo).GetFields().OrderBy(k => k.Name).ToList();

                    if (IgnoredTypes?.Any() == true)
                    {
                        properties = properties.Where(filterByType).ToList();
                    }

                    foreach (var values in properties)
                    {
                        object val1 = values.GetValue(item);
                        object val2 = values.GetValue(match);
                        var differences2 = Compare(val1, val2);
                        if (!differences2)
                        {
                            // Only the first differing field, in name order, is recorded, and its
                            // after value is stored under the parameter id, so one entry appears
                            // per changed parameter.
                            changes.Add(item.BuiltInParameterId.ToString(), val2);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Any other field type is compared as a whole, and a mismatch records the new
                // value under the field's own name.
                bool differences = Compare(valueBefore, valueAfter);
                if (!differences) { changes.Add(variable.Name, valueAfter); }
                continue;
            }
        }


        return changes;
    }


    /// <summary>
    /// Returns true when the values count as identical. Types outside the listed cases leave the
    /// result false, as does a null paired with a non-null value.
    /// </summary>
    private bool Compare(object value1, object value2)
    {
        // Two nulls are equal; a single null falls through and yields false.
        if (value1 == null && value2 == null) { return true; }

        bool identical = false;
        // The switch gives a first result via Equals; the type-specific checks below then
        // overwrite it when both values share that type.
        switch (value1)
        {

            case int _:
            case float _:
            case double _:
            case string _:
            case ElementId _:
            case Element _:
            case Curve _:
            case Solid _:
                identical = value1.Equals(value2);
                break;

            default:
                break;


        }
        // Elements are matched by Id rather than by reference.
        if(value1 is ElementId && value2 is ElementId) { identical = ((ElementId)value1).Equals((ElementId)value2); }
        if (value1 is Element && value2 is Element) { identical = ((Element)value1).Id.Equals(((Element)value2).Id); }
        // Only an Identical result from the curve comparison counts as equal.
        if (value1 is Curve && value2 is Curve) { var change = Compare((Curve)value1, (Curve)value2); identical = change == CurveChangeType.Identical; }

        if (value1 is Solid && value2 is Solid) { identical = Compare((Solid)value1, (Solid)value2); }
        return identical;


    }

    /// <summary>
    /// Delegates to the IFC exporter's solid equality test; the transform it returns is discarded.
    /// </summary>
    private bool Compare(Solid solid1, Solid solid2)
    {
        if (solid1 == null || solid2 == null) { return false; }
        Transform transform = null;
        bool areEqual = ExporterIFCUtils.AreSolidsEqual(solid1, solid2, ref transform);
        return areEqual;
    }

    /// <summary>
    /// Tessellates both curves and classifies the result; only a same-count point list whose
    /// per-point distances vary returns Moved.
    /// </summary>
    private CurveChangeType Compare(Curve curve1, Curve curve2)
    {
        var curve1Points = curve1.Tessellate().ToList();
        var curve2Points = curve2.Tessellate().ToList();

        // Matching point lists within tolerance are Identical at once.
        if (Compare(curve1Points, curve2Points))
        {
            return CurveChangeType.Identical;
        }

        // With equal counts, the gap between the first points is the reference; for example gaps
        // of 1 and 1 give Identical, while 1 and 2 give Moved.
        if (curve1Points.Count.Equals(curve2Points.Count))
        {
            double distance = curve1Points.First().DistanceTo(curve2Points.First());
            for (int i = 1; i < curve1Points.Count; i++)
            {
                // Distances are compared with exact double equality, with no tolerance.
                if (!curve1Points[i].DistanceTo(curve2Points[i]).Equals(distance))
                {
                    return CurveChangeType.Moved;
                }
            }

            return CurveChangeType.Identical;
        }

        // Curves that tessellate to different point counts are also classified as Identical.
        return CurveChangeType.Identical;

    }



    /// <summary>
    /// Compares points pairwise with IsAlmostEqualTo and stops at the first mismatch; lists of
    /// different lengths are never equal.
    /// </summary>
    private bool Compare(IList<XYZ> points1, IList<XYZ> points2)
    {
        if (!points1.Count.Equals(points2.Count))
        {
            return false;
        }

        bool identical = true;
        for (int k = 0; k < points1.Count; k++)
        {
            if (!points1[k].IsAlmostEqualTo(points2[k]))
            {
                identical = false;
                break;
            }
        }

        return identical;
    }

    /// <summary>
    /// Keeps the fields whose declared type is not one of the ignored types.
    /// </summary>
    private bool filterByType(FieldInfo k)
    {
        Type f = k.FieldType;
        return !IgnoredTypes.Any(x => f == x);
    }
}

/// <summary>
/// Answers every family load prompt by accepting the load and overwriting parameter values, whether
/// or not the family is in use.
/// </summary>
sealed class SilentFamilyLoadOptions : IFamilyLoadOptions
{
    bool IFamilyLoadOptions.OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
    {
        if (familyInUse)
        {
            overwriteParameterValues = true;
            return true;
        }
        else
        {
            overwriteParameterValues = true;
            return true;
        }
    }

    /// <summary>
    /// Shared families always take the project's version, again overwriting parameter values.
    /// </summary>
    bool IFamilyLoadOptions.OnSharedFamilyFound(Autodesk.Revit.DB.Family sharedFamily, bool familyInUse, out FamilySource source, out bool overwriteParameterValues)
    {
        if (familyInUse)
        {
            source = FamilySource.Project;
            overwriteParameterValues = true;
            return true;
        }
        else
        {
            source = FamilySource.Project;
            overwriteParameterValues = true;
            return true;
        }
    }

}

/// <summary>
/// Bundles a wall with its location curve, two join slots and the trimmed end points.
/// </summary>
sealed class WallGeometry
{
    public Wall Wall;
    public LocationCurve Location;
    public List<WallJoinInfo> Handles = new List<WallJoinInfo>();
    public List<XYZ> Endpoints = new List<XYZ>();

    public WallGeometry(Autodesk.Revit.DB.Wall wall)
    {
        this.Wall = wall;
        Location = wall.Location as LocationCurve;
        // Replaces the initialiser's empty list with exactly two fresh WallJoinInfo entries, one
        // slot per curve end.
        Handles = Enumerable.Range(0, 2).Select(k => new WallJoinInfo()).ToList();

        Endpoints = GetAdjustedCorners(this.Wall);


    }

    /// <summary>The solids of the wall that hosts this segment.</summary>
    public List<Solid> FindHostingSolids() => GeometryExtensions.GetSolidsByVolume(Wall);

    List<XYZ> GetAdjustedCorners(Wall wall)
    {
        Curve wallLocationCurve = ExporterIFCUtils.GetWallTrimmedCurve(wall);
        // Uses the trimmed wall curve rather than the location curve, and passes 0 as the Z
        // argument for both end points.
        List<XYZ> result = new List<XYZ>() { GeometryExtensions.WithZ(wallLocationCurve.GetEndPoint(0), 0), GeometryExtensions.WithZ(wallLocationCurve.GetEndPoint(1), 0) };
        return result;

    }
}

/// <summary>
/// Applies to a module at most once and is not inherited.
/// </summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
sealed class ModuleNumberAttribute : Attribute
{
    public readonly int ModuleNumber;

    public ModuleNumberAttribute(int moduleNumber)
    {
        ModuleNumber = moduleNumber;
    }
}

/// <summary>
/// Implements Revit's IUpdater by forwarding Execute to a supplied delegate, so the update logic
/// can live outside the updater class.
/// </summary>
class DelegateUpdater : IUpdater
{

    #region Fields
    UpdaterAction _methodGuid;
    public readonly Guid UpdaterGuid;
    public UpdaterId Id;
    public readonly ChangePriority Priority;
    public readonly string Name = string.Empty;
    public readonly string Information = string.Empty;
    #endregion Fields

    #region Constructor

    public DelegateUpdater(UIControlledApplication application, Guid uid, ChangePriority priority, UpdaterAction updaterId, string updaterName, string additionalInformation = "")
    {
        this._methodGuid = updaterId;
        this.UpdaterGuid = uid;
        this.Id = new UpdaterId(application.ActiveAddInId, uid);
        this.Priority = priority;
        this.Name = updaterName;
        // Blank or whitespace information falls back to the updater name.
        this.Information = string.IsNullOrWhiteSpace(additionalInformation) ? (Name) : (additionalInformation);
    }
    #endregion Constructor

    #region Methods
    public string GetAdditionalInformation() => this.Information;

    public ChangePriority GetChangePriority() => this.Priority;

    public UpdaterId GetUpdaterId() => this.Id;

    public string GetUpdaterName() => this.Name;

    /// <summary>
    /// A null delegate makes Execute a no-op rather than throwing.
    /// </summary>
    public void Execute(UpdaterData data)
    {
        bool test3 = _methodGuid != null;
        if (test3)
        {
            _methodGuid(data);
        }


    }
    public delegate void UpdaterAction(UpdaterData data);

    #endregion Methods
}

sealed partial class ParameterUpdater
{
    /// <summary>
    /// Changes to this collection reach the handler only between StartListening and StopListening.
    /// </summary>
    public ObservableCollection<LevelParameterExport.ElementExportInfo> ObservedItems = new ObservableCollection<LevelParameterExport.ElementExportInfo>();
    public List<BuiltInParameter> ParameterIds = new List<BuiltInParameter>();
    public List<String> ParameterNames = new List<string>();
    private IUpdater observer;

    /// <summary>
    /// Registration happens in the constructor, so creating two instances with the same uid
    /// registers the same updater id twice.
    /// </summary>
    public ParameterUpdater(UIControlledApplication application, ChangePriority priority, string name, Guid uid, DelegateUpdater.UpdaterAction updaterId, ElementFilter filter
                        , ChangeType change, List<BuiltInParameter> builtInParameters = null, List<string> builtInParametersName = null)
    {
        ParameterIds = builtInParameters;
        // Null names are dropped, but a null list stays null instead of becoming empty.
        ParameterNames = builtInParametersName != null ? builtInParametersName.Where(k => k != null).ToList() : null;
        observer = new ElementUpdater(application, uid, priority, updaterId, name, string.Empty);
        UpdaterRegistrar.EnsureRegistered(observer, null);
        UpdaterRegistrar.AddFilterTrigger(observer.GetUpdaterId()
                                   , filter, change, null);


    }

    /// <summary>
    /// GetProperty returns null for an unknown property name, so an unknown name throws
    /// NullReferenceException.
    /// </summary>
    public object GetPropertyValue(object data, string value)
    {
        return data.GetType().GetProperty(value).GetValue(data, null);
    }



    /// <summary>
    /// Each call adds another subscription to the collection event, so calling it twice without
    /// stopping runs the handler twice per change.
    /// </summary>
    public void StartListening()
    {
        ObservedItems.CollectionChanged += Observer_CollectionChanged;
        UpdaterRegistrar.EnsureEnabled(observer);
    }

    /// <summary>
    /// Removes one subscription and disables the updater while leaving it registered.
    /// </summary>
    public void StopListening()
    {
        ObservedItems.CollectionChanged -= Observer_CollectionChanged;
        UpdaterRegistrar.DisableUpdater(observer);
    }

    /// <summary>
    /// Stops first so the handler is detached and the updater disabled before it is unregistered.
    /// </summary>
    public void Shutdown()
    {

        StopListening();
        UpdaterRegistrar.UnregisterUpdater(observer, null);

    }

}
