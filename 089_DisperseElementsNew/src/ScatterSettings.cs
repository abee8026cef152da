/*
 * Holds extra values of a saved scatter profile and turns the profile into DisperseSettings for a
 * planting group. CreatePlantingGroupSettings starts from the given or default settings, then
 * overwrites the boundary offset, family types, group name, placement method and grid size from
 * the profile.
 */
using Autodesk.Revit.DB;
using DisperseElementsNew.Common;
using DisperseElementsNew.Common.Entities.Data.MultipleFamilies;
using PointNode = DisperseElementsNew.Common.PointNode;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ScatterSettings : ScatterProfile
{
    #region Props

    public Point3D ForTransformPoint { get; set; }

    public string ForTransformCurveId { get; set; } = string.Empty;

    public double BoundaryGap { get; set; } = 0.0;

    public List<PointNode> GeometryRoots { get; set; } = new List<PointNode>();

    public List<string> ReferencesUniqueIds { get; set; } = new List<string>();

    #endregion

    #region BusinessLogic

    public DisperseSettings CreatePlantingGroupSettings(Document document, DisperseSettings args)
    {
        if (args == null)
            args = DisperseSettings.CreateDefault();

        // All changes are made on the result of Clone, starting from defaults when args is null.
        var argsCopy = args.Clone();
        argsCopy.OffsetFromBoundary = this.BoundaryGap;

        var multipleFamiliesElements = new List<MultipleFamiliesElement>();

        foreach (var type in this.Types)
        {
            // Types with blank or unparsable ids, or ids that do not resolve to a valid element,
            // are skipped without error.
            if (String.IsNullOrWhiteSpace(type.TypeId) ||
                !RevitExtensions.TryParseElementId(type.TypeId, document, out ElementId typeId))
                continue;

            var elementType = document.GetElement(typeId);

            if (elementType?.IsValidObject != true)
                continue;

            multipleFamiliesElements.Add(new MultipleFamiliesElement(
                elementType.Id, type.NoOverlap, type.RatioAmount, type.RatioPercent));
        }

        // Multiple-family mode is switched on only when at least one type resolved; automatic
        // update by planting group also needs a non-empty GuidValue.
        if (multipleFamiliesElements.Any())
        {
            argsCopy.SetMultipleFamiliesElements(multipleFamiliesElements);
            argsCopy.IsMultipleFamilies = true;

            argsCopy.SetPlantingGroupName(GuidValue);

            if (!String.IsNullOrEmpty(GuidValue))
                argsCopy.AutomaticallyUpdateByPlantingGroup = true;
        }

        try
        {
            // If the conversion throws, Rectangular placement is used.
            argsCopy.PlacementMethod = (PlacementType)PlacingMethod;
        }
        catch
        {
            argsCopy.PlacementMethod = PlacementType.Rectangular;
        }

        // GridSize sets both grid dimensions, so the grid is square.
        argsCopy.GridLength = GridSize;
        argsCopy.GridWidth = GridSize;

        return argsCopy;
    }

    #endregion
}
