/*
 * Holds the planned vertical edits for one Revit host element and adjusts them and the element's
 * level offset: new points to add, and target elevations for existing vertices. SetSettings shifts
 * every target Z by the configured offset, optionally plus the compound structure thickness.
 * GetValidValues then drops elevation changes that change nothing, and new points the XYZ comparer
 * removes. AddAditionalOffset writes the current level offset plus the cached additional offset
 * back to the element, choosing the parameter by element kind and, for toposolids, by the Revit
 * version that SetVersion stores for all instances.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.StaticClasses.PublicAlignerNS;

namespace UltimateTopographyEditTool.Entities.PublicAlignerNS
{
    internal class AlignmentData
    {
        private readonly Document _doc;
        /// <summary>
        /// Cache filled on the first AdditionalOffset call and never refreshed, so calling it
        /// before SetSettings or GetValidValues freezes values taken from the unshifted points.
        /// </summary>
        private double? _additionalOffset;
        /// <summary>
        /// Shared by every instance; stays 0 until SetVersion runs, and becomes -1 if the version
        /// string is not an integer.
        /// </summary>
        private static int _version;
        public IList<XYZ> NewPoints { get; private set; }
        public IList<ChangeElevationData> ChangePointsData { get;private set; }
        public Element Element { get; }

        public double? AdditionalOffset()
        {
            if (_additionalOffset!=null)
            {
                return _additionalOffset;
            }
            return _additionalOffset = CalculateAdditionalOffset();
        }
        /// <summary>
        /// Returns how far the lowest target elevation falls below the element's lowest possible
        /// bottom, as zero or a negative number; for example, with minimum possible elevation 9 and
        /// lowest target 7 the result is -2.
        /// </summary>
        private double? CalculateAdditionalOffset()
        {

            if (!(_doc.GetElement(Element.GetTypeId()) is HostObjAttributes hostObjAtr))
            {
                return 0;
            }

            // Only types whose compound structure has a variable-thickness layer get a nonzero
            // result.
            if (hostObjAtr.GetCompoundStructure().VariableLayerIndex <= -1)
            {
                return 0;
            }

            double originMinHeight = GetMinPossibleElevation();
            // An empty list yields double.MaxValue, so it never wins the minimum; if both lists
            // are empty the result is 0.
            var minChangedPostCountour = ChangePointsData.Any() ?
                ChangePointsData.Min(s => s.NewElevation) :
                double.MaxValue;
            
            var minChangedPostBounds = NewPoints.Any() ?
                NewPoints.Min(s => s.Z) :
                double.MaxValue;
            
            var mixElevation=Math.Min(minChangedPostCountour, minChangedPostBounds);
            if (mixElevation > originMinHeight)
            {
                return 0;
            }
            return mixElevation-originMinHeight;
        }
        /// <summary>
        /// Element may be null, as in GetInvalid, leaving _doc null; the other members read Element
        /// or _doc, so callers check IsValid first.
        /// </summary>
        public AlignmentData(Element element, IList<XYZ> newPoints, IList<ChangeElevationData> changePointsData)
        {
            _doc = element?.Document;
            this.NewPoints = newPoints;
            this.Element = element;
            this.ChangePointsData = changePointsData;
        }
        /// <summary>
        /// Valid only with an element and at least one new point or elevation change.
        /// </summary>
        public bool IsValid()
        {
            if (Element!=null)
            {
                if (NewPoints.Any())
                {
                    return true; 
                }
                return ChangePointsData.Any();
            }

            return false;
        }
        public static AlignmentData GetInvalid()
        {
            return new AlignmentData(null,new List<XYZ>(), new List<ChangeElevationData>());
        }

        /// <summary>
        /// міняє висоту об'єкта, доповнюючи її утлщиною та зсувом виставленим у настройках
        /// </summary>
        public void SetSettings(AlignSettings alignSettings)
        {
            // For example, Offset 0.5 with AddHeightOffset on a 1.0-thick type raises every new
            // point and target elevation by 1.5.
            var offset = GetOffset(alignSettings);
            SetOffset(offset);
        }
        /// <summary>
        /// встановлюю повний зсув між двома об'єктами
        /// </summary>
        private void SetOffset(double offset)
        {
            SetOffsetForChangeElevation(offset);
            SetOffsetForNewPoints(offset);
        }
        private void SetOffsetForNewPoints(double offset)
        {
            var transform = Transform.CreateTranslation(XYZ.BasisZ * offset);
            // Replaces NewPoints with a new list of points moved along Z by the offset.
            NewPoints = NewPoints.Select(transform.OfPoint).ToList();
        }
        private void SetOffsetForChangeElevation(double offset)
        {
            foreach (var changeElevation in ChangePointsData)
            {
                // Mutates the shared ChangeElevationData objects in place rather than copying
                // them.
                changeElevation.SetOffset(offset);
            }
        }
        /// <summary>
        /// Метод для отримання остаточного зсуву між об'єктом- шаблоном і об'єктом що вирівнюється
        /// </summary>
        private double GetOffset(AlignSettings alignSettings)
        {
            double firstOffset = alignSettings.Offset;
            if (alignSettings.AddHeightOffset)
            {
                firstOffset += GetBaseThicknes();
            }
            return firstOffset;
        }

        private double GetBaseThicknes()
        {
            if (!(_doc.GetElement(Element.GetTypeId()) is HostObjAttributes hostObjAtr))
            {
                return 0;
            }
            return hostObjAtr.GetCompoundStructure().GetWidth();
        }
        /// <summary>
        /// Метод для видалення відмінних за координатою від шаблону точок в об'єкті що вирівнюється
        /// </summary>
        public void GetValidValues(double tolerance)
        {
            // Elevation changes are filtered first, so only real changes contribute final points
            // to the new-point filtering.
            SetValidChangeElevationValues();
            SetValidNewPointsData( tolerance);
        }
        /// <summary>
        /// видалення нових координат відповідно до ефективної зміни елевації
        /// </summary>
        private void SetValidNewPointsData( double tolerance)
        {
            HashSet<XYZ> pointSet =default;
            var finalPoints = ChangePointsData.Select(s => s.GetFinalPoint()).ToList();
            var rtree = IoCContainer.ResolveMain<IRTreeXYZComparer>();
            // Final vertex positions come ahead of the new points in the list given to the
            // comparer.
            var sumPoints = finalPoints.Concat(NewPoints).ToList();

            pointSet = rtree.InitialiseAndDistinct(sumPoints, tolerance, true).ToHashSet();

            // A new point survives only if it appears in the set returned by the comparer.
            NewPoints = NewPoints.Where(x => pointSet.Contains(x)).ToList();
        }

        /// <summary>
        /// метод обрабки зналчень в обьєкті що вирівнюється і залишення ефективних точок
        /// </summary>
        private void SetValidChangeElevationValues()
        {
            ChangePointsData =
                ChangePointsData.Where(x => x.IsElevationExist()).ToList();
        }
        /// <summary>
        /// Roofs use level elevation plus offset; other hosts subtract their thickness. For
        /// example, level 10, offset 2, thickness 0.5 gives 11.5.
        /// </summary>
        private double GetMinPossibleElevation()
        {
            var levelElevation = GetLevelElevation();
            var offsetFromLevel = GetOffsetFromLevel();
            if (Element is RoofBase)
            {
                return levelElevation+ offsetFromLevel;
            }

            var width = GetWidth();
            return levelElevation + offsetFromLevel-width;
        }
        private double GetWidth()
        {
            if (!(_doc.GetElement(Element.GetTypeId()) is HostObjAttributes hostObjAtr))
            {
                return 0;
            }
            return hostObjAtr.GetCompoundStructure().GetWidth();
        }
        private double GetOffsetFromLevel()
        {
            // Toposolids on Revit 2024 or later use their own height parameter; before SetVersion
            // runs, they fall through to the default branch.
            if (IsVersion2024OrHigher()&&IsToposolid())
            {
                return GetOffsetFromToposolid();
            }

            switch (Element)
            {
                // Floors and roofs share one height-above-level parameter, and every other element
                // reads the base offset parameter. A missing parameter counts as 0.
                case Floor:
                case RoofBase:
                    var param1 = Element.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                    if (param1==null)
                    {
                        return 0;
                    }
                    return param1.AsDouble();
                    
                default:
                    var param2 = Element.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                    if (param2 == null)
                    {
                        return 0;
                    }
                    return param2.AsDouble();

            }
        }

        private double GetOffsetFromToposolid()
        {
            var param = Element.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM);
            if (param == null)
            {
                return 0;
            }
            return param.AsDouble();
        }

        private bool IsToposolid()
        {
            return Element is Toposolid;
        }
        private bool IsVersion2024OrHigher() => _version >= 2024;
        /// <summary>
        /// визначається висота рівня на якому казначений об'єкт
        /// </summary>
        private double GetLevelElevation() => (_doc.GetElement(Element.LevelId) as Level).ProjectElevation;
        /// <summary>
        /// збережнння дод.зсуву
        /// </summary>
        public void AddAditionalOffset()
        {
            var offsetFromLevel = GetOffsetFromLevel();
            var additionalOffset = AdditionalOffset();
            // Since the additional offset is zero or negative, this lowers the element. For
            // example, an offset of 2 with an additional offset of -2 writes 0.
            var finalOffset = additionalOffset != null ? offsetFromLevel + additionalOffset : null;

            SetOffsetFromlevel(finalOffset.Value);
        }

        /// <summary>
        /// Mirrors GetOffsetFromLevel's choice of parameter, and skips elements that lack it.
        /// Parameter.Set needs an open Revit transaction.
        /// </summary>
        private void SetOffsetFromlevel(double finalOffset)
        {
            if (IsVersion2024OrHigher()&&IsToposolid())
            {
                SetOffsetForToposolid(finalOffset);
                return;
            }

            switch (Element)
            {
                case Floor:
                case RoofBase:
                    var param1 = Element.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM);
                    if (param1 == null)
                    {
                        return;
                    }
                    param1.Set(finalOffset);
                    return;

                default:
                    var param2 = Element.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);
                    if (param2 == null)
                    {
                        return;
                    }
                    param2.Set(finalOffset);
                    return;
            }
        }

        private void SetOffsetForToposolid(double finalOffset)
        {
            var param = Element.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM);
            if (param == null)
            {
                return;
            }

            param.Set(finalOffset);
        }

        /// <summary>
        /// Same sum as GetMinPossibleElevation, but non-roof thickness is added. For example, level
        /// 10, offset 2, thickness 0.5 gives 12.5.
        /// </summary>
        public double GetBaseElevation()
        {
            var levelElevation = GetLevelElevation();
            var offsetFromLevel = GetOffsetFromLevel();
            if (Element is RoofBase)
            {
                return levelElevation + offsetFromLevel;
            }

            var width = GetWidth();
            return levelElevation + offsetFromLevel + width;
        }

        public static void SetVersion(UIApplication uiApp)
        {
            // Parsed with the invariant culture, so the result does not depend on the user's
            // locale settings.
            _version = int.TryParse(uiApp.Application.VersionNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out var tempVersion) ? tempVersion : -1;
        }
    }
}
