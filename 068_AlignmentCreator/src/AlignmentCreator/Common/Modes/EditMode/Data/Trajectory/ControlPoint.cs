/*
 * Holds one control point of an alignment trajectory in Revit: its position, its DirectShape, the
 * vertex points merged into it, guide curves and the parameters of the curve at the point. Curve
 * parameters come from two sources. Setting AssociatedCurve takes the radius from a Line or Arc,
 * and SetCurveParameters derives radius, spiral type and spiral lengths from the attached
 * MultiJSONCurve. The constructor runs them in that order, so JSON data, when present, overrides
 * values taken from the Revit curve. Elevation is computed on demand from the base vertex points.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using Autodesk.Revit.DB;
using InsertCivilData;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.TransitionCreationFactoryNS;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace AlignmentCreator.Common.Modes.EditMode.Data.Trajectory
{
    /// <summary>
    /// Объект точки контроля
    /// </summary>
    public class ControlPoint : HighlightElement, IAlignmentElement
    {
        #region Шелуха

        /// <summary>
        /// Уникальный идентификатор
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Guid _guid;

        /// <summary>
        /// Признак объекта JSON кривой
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        MultiJSONCurve _multiJSONCurve;

        /// <summary>
        /// Семейство точки контроля
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DirectShape _element;

        /// <summary>
        /// Положение на виде
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        XYZ _position;

        //Кривая, ассоциированная с контрольной точкой (например, тангенциальная линия или арка)
        Curve _associatedCurve;

        //Объект, содержащий параметры кривой
        CurveParameters _curveParameters;

        /// <summary>
        /// Признак того, находятся ли базовые вершины в одной и той же точке
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _baseVertexPointsInSamePlace = true;

        /// <summary>
        /// Признак того, является ли точка граничной
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _isBoundary = false;

        /// <summary>
        /// Номер точки контроля
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _index = 0;

        /// <summary>
        /// Набор направляющих кривых
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<Curve> _guides = new List<Curve>();

        /// <summary>
        /// Входящие в точку вершины
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<VertexPoint> _baseVertexPoints = new List<VertexPoint>();

        #endregion
        public ControlPoint(XYZ position, MultiJSONCurve multiJSONCurve = null, Curve curve = null)
        {
            Guid = Guid.NewGuid();
            Position = position;
            MultiJSONCurve = multiJSONCurve;
            // Assigning through the property, not the field, runs the setter, which fills
            // CurveParameters from a Line or Arc before the JSON data is applied.
            AssociatedCurve = curve;
            // Runs last so that a MultiJSONCurve with a line, circle or spiral replaces whatever
            // the AssociatedCurve setter wrote; with no MultiJSONCurve the setter's values stay.
            SetCurveParameters();
        }

        #region Реализация Интерфейса AlignmentElementi

        Guid IAlignmentElement.GetGuid()
        {
            return Guid;
        }

        XYZ IAlignmentElement.GetPosition()
        {
            return Position;
        }

        /// <summary>
        /// The implementation is explicit, so GetType on a ControlPoint variable still reaches
        /// object.GetType; only a call through IAlignmentElement returns the alignment element
        /// kind.
        /// </summary>
        AlignmentElementType IAlignmentElement.GetType()
        {
            return AlignmentElementType.ControlPoint;
        }

        DirectShape IAlignmentElement.GetElement()
        {
            return Element;
        }

        bool IAlignmentElement.IsHighlighted()
        {
            return IsHighlighted;
        }
        #endregion

        /// <summary>
        /// Возвращает высотную отметку контрольной точки в м.
        /// </summary>
        public double GetElevation()
        {
            // Averages the Z of all base vertex points, e.g. Z values 10 and 12 give 11; with an
            // empty list this is 0/0 in double arithmetic, which yields NaN.
            return BaseVertexPoints.Sum(item => item.Position.Z) / BaseVertexPoints.Count;
        }

        #region Реализация Интерфейса

        public Guid Guid
        {
            get => _guid;
            set => _guid = value;
        }

        public MultiJSONCurve MultiJSONCurve 
        {
            get => _multiJSONCurve;
            set => _multiJSONCurve = value;
        }

        public DirectShape Element
        {
            get => _element;
            set => _element = value;
        }

        public bool BaseVertexPointsInSamePlace
        {
            get => _baseVertexPointsInSamePlace;
            set => _baseVertexPointsInSamePlace = value;
        }

        public XYZ Position
        {
            get => _position;
            set => _position = value;
        }

        public bool IsBoundary
        {
            get => _isBoundary;
            set => _isBoundary = value;
        }

        public int Index
        {
            get => _index;
            set => _index = value;
        }
        public List<Curve> Guides
        {
            get => _guides;
            set => _guides = value;
        }

        public Curve AssociatedCurve
        {
            get
            {
                return _associatedCurve;
            }
            // Only Line and Arc update the parameters; null or any other curve type is stored and
            // leaves CurveParameters unchanged.
            set
            {
                _associatedCurve = value;

                // Автоматически обновляем параметры кривой (при изменении свойства AssociatedCurve)
                if (value is Line)
                {
                    // A straight line is recorded as an arc of radius 0.
                    CurveParameters.CurveType = AssociatedSpiralType.Arc;
                    CurveParameters.TransitionCreationOptions = TriangleMeshCache.WithRadius(
                        CurveParameters.TransitionCreationOptions, 0); // Прямая
                }
                else if (value is Arc arc)
                {
                    CurveParameters.CurveType = AssociatedSpiralType.Arc;
                    CurveParameters.TransitionCreationOptions = TriangleMeshCache.WithRadius(
                        CurveParameters.TransitionCreationOptions, arc.Radius); // радиус арки
                }

            }
        }

        /// <summary>
        /// Created on first read, so callers and the AssociatedCurve setter never get null, even
        /// after null is assigned.
        /// </summary>
        public CurveParameters CurveParameters
        {
            get
            {
                if (_curveParameters == null)
                {
                    _curveParameters = new CurveParameters();
                }
                return _curveParameters;
            }
            set => _curveParameters = value;
        }

        public List<VertexPoint> BaseVertexPoints
        {
            get
            {
                return _baseVertexPoints;
            }
            set => _baseVertexPoints = value;
        }

        public void SetCurveParameters()
        {
            // Without JSON data the parameters keep whatever the AssociatedCurve setter or a
            // caller put there.
            if (MultiJSONCurve == null)
            {
                return;
            }

            //По умолчанию дуга
            if (MultiJSONCurve.JSONCurves.Count.Equals(1) && MultiJSONCurve.JSONCurves.FirstOrDefault() is JSONLine jsonLine)
            {
                CurveParameters.TransitionCreationOptions = TriangleMeshCache.WithRadius(
                    CurveParameters.TransitionCreationOptions, 0); // Прямая
                CurveParameters.CurveType = AssociatedSpiralType.Arc;
            }
            else if (MultiJSONCurve.JSONCurves.Count.Equals(1) && MultiJSONCurve.JSONCurves.FirstOrDefault() is JSONCircle jsonCircle)
            {
                // The radius falls back to 0 when the circle yields no curve.
                Arc arc = (Arc)jsonCircle.GetCurve();
                CurveParameters.TransitionCreationOptions = TriangleMeshCache.WithRadius(
                    CurveParameters.TransitionCreationOptions, arc == null ? 0 : arc.Radius); // радиус арки, либо ноль
                CurveParameters.CurveType = AssociatedSpiralType.Arc;

            }
            // Составная кривая
            else if (MultiJSONCurve.IsCompoundSpiral)
            {
                var radius = 0d;
                // Uses the first JSONCircle among the curves; with none, the radius stays 0.
                var circle = (JSONCircle)MultiJSONCurve.JSONCurves.FirstOrDefault(item => item is JSONCircle);
                Arc arc = (Arc)circle?.GetCurve();
                if (arc != null)
                {
                    radius = arc.Radius;
                }

                // Берем данные о клотоиде для входящей, выходящей или обеих кривых
                var spiralType = default(SpiralType);
                var entrySpiralLength = 0d;

                //Первая кривая
                if (MultiJSONCurve.JSONCurves[0] is JSONSpiral jsonSpiral)
                {
                    // A spiral without a length counts as length 0.
                    entrySpiralLength = jsonSpiral.Length ?? 0;
                    spiralType = jsonSpiral.SpiralType;
                }

                var exitSpiralLength = 0d;

                //Последняя кривая
                if (MultiJSONCurve.JSONCurves[MultiJSONCurve.JSONCurves.Count - 1] is JSONSpiral jsonSpiralExit)
                {
                    exitSpiralLength = jsonSpiralExit.Length ?? 0;
                    // When both ends are spirals, the exit spiral's type overwrites the entry's.
                    spiralType = jsonSpiralExit.SpiralType;
                }

                // Unlike the other branches, this builds new options instead of changing only the
                // radius of the existing ones.
                CurveParameters.TransitionCreationOptions = new TransitionCreationOptions(spiralType,
                    radius, entrySpiralLength, exitSpiralLength);
                // The enum is cast by numeric value. With no spiral at either end, spiralType
                // stays default(SpiralType).
                CurveParameters.CurveType = (AssociatedSpiralType)spiralType;
            }
        }
        #endregion
    }
}
