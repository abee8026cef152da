/*
 * GetViewModel returns an upper and a lower view model, typed only as object, for a given
 * MainMode, and most other members read or write a single setting. They are grouped by name
 * prefixes such as SlopePath, AddLines, SurfaceFromEdge, SplitLine, Simplify and
 * MatchReferenceSurface, and the returned DTOs bundle several settings at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    internal interface IViewModelManager
    {
        (object uppperViewModel, object downViewModel) GetViewModel(MainMode mainMode);

        /// <summary>
        /// Init is the only member here that receives a Revit application object.
        /// </summary>
        void Init(UIApplication uiapp);
        
        void SetPointElevation(double? value);
        void SetNumberOfPoints(String text);
        
        /// <summary>
        /// The elevation getters return double?, so null, an empty value, stays apart from a real
        /// zero.
        /// </summary>
        double? GetAddedElevationValue();
        double? GetElevationValue();
        void UnsetAllIconTools();
        Boolean IsMultipleCopy();
        void SetIsMultipleCopyVisible(Boolean isVisible);
        ElevationType GetAddPointsMode();
        double? GetAddPointsElevation();
        AddFaceProperties GetAddFaceProperties();
        double? GetSlopePathArcCurve();
        void SetSlopePathArcCurve(double value);
        /// <summary>
        /// SlopePathSetFields takes the path points, SlopePathRecalculateValues takes a length, and
        /// GetSlopePathGetEndElevation takes a flat length and returns a non-nullable double.
        /// </summary>
        void SlopePathSetFields(IList<XYZ> points);
        void SlopePathRecalculateValues(double length);
        double GetSlopePathGetEndElevation(double flatLength);
        (int density, double arcCurve) GetInsertMidPointsProperties();
        /// <summary>
        /// The arc curve is set here as a double, while SetInsertMidPointsDensity takes an int
        /// density, matching the tuple returned by GetInsertMidPointsProperties.
        /// </summary>
        void SetInsertMidPointsArcCurve(double value);
        Boolean SurfaceFromEdgeAreContoursInTopoSelectable();
        SurfaceFromEdgeSelectionMode SurfaceFromEdgeGetOption();
        Boolean SurfaceFromEdgeIsChain();
        double GetSurfaceFromEdgeHeight();
        AddLinesTesselationSettings GetAddLinesTesselationSettings();
        void AddLinesSetNumberOfLines(int count);
        void AddLinesSetNumberOfPoints(int count);
        /// <summary>
        /// Face density is a double, unlike the int line, point and mid-point counts set by the
        /// neighbouring members.
        /// </summary>
        void AddFacesSetDensity(double value);
        void SetInsertMidPointsDensity(int value);
        void SetIsGetConnectedPointsEnabled(Boolean value);
        AddFaceMode GetAddFaceMode();
        void SetSpecifySurfaceRegionStartLabel();
        InitialSettings GetInitialSettings();
        public void SlopePathResetFields();
        double GetMatchReferenceSurfaceOffset();

        MatchReferenceSurfaceType GetMatchReferenceSurfaceInsertionType();
        void SetMatchReferenceSurfacePointsCount(int count);
        ElevationType GetSplitLineMode();
        /// <summary>
        /// Like the other elevation getters, the split line offset is nullable, so null means no
        /// value was given.
        /// </summary>
        public double? GetSplitLineOffset();
        SplitLineDrawMode GetSplitLineDrawingMode();
        void SimplifySetInteriorPointsCount(int value);
        /// <summary>
        /// Returns a plain double named as a percentage; this signature does not fix its range.
        /// </summary>
        double SimplifyGetPercentageValue();
        void PointsSelectorSetSelectionTypeString();
        void SetIsSplitLineInterpolateVisible(Boolean isAvailable);
        /// <summary>
        /// This setter and GetAddLinesCadSelectionMode form a pair over AddLineSelectionCadMode.
        /// </summary>
        void SetAddLinesCadSelectionMode(AddLineSelectionCadMode cadSelection);
        AddLineSelectionCadMode GetAddLinesCadSelectionMode();
        void AddLinesSetCadName(String finName);
        Boolean AddLinesIsInsertAsSplitLines();
        void Finish();
    }
}
