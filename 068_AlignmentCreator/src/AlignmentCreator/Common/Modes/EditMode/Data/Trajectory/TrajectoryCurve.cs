using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace AlignmentCreator.Common.Modes.EditMode.Data.Trajectory
{
    /// <summary>
    /// Кривая, входящая в трассу
    /// </summary>
    public class TrajectoryCurve
    {
        #region Шелуха

        /// <summary>
        /// Неизменимый идентификатор
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Guid _guid;

        /// <summary>
        /// Ассоциированная с трасовой кривой JSON кривая (Могут быть разрывы и/или изменения кол-ва)
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        MultiJSONCurve _multiJSONCurve;

        /// <summary>
        /// Объект исходной кривой
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Curve _curve;

        /// <summary>
        /// Объекты кривых для отображения
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<Curve> _presentationCurves = [];

        /// <summary>
        /// Входящие в кривую вершины
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<VertexPoint> _boundVertexPoints = [];

        /// <summary>
        /// Начальный пикет
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double _startStation = 0;

        /// <summary>
        /// Конечный пикет
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double _endStation = 0;

        /// <summary>
        /// Номер кривой в трассе
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _index = -1;

        #endregion Шелуха
        /// <summary>
        /// Leaves Guid empty, Index -1 and MultiJSONCurve null; callers set them afterwards.
        /// </summary>
        public TrajectoryCurve()
        {
        }

        /// <summary>
        /// A new identifier is created on every construction, so a rebuilt curve never keeps the
        /// Guid of the one it replaces.
        /// </summary>
        public TrajectoryCurve(Curve curve, MultiJSONCurve multiJSONCurve = null)
        {
            Guid = Guid.NewGuid();
            Curve = curve;
            // May stay null when the route curve has no imported JSON counterpart; as the field
            // notes, the JSON set can differ in count or have gaps.
            MultiJSONCurve = multiJSONCurve;
        }

        #region Реализация интерфейса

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

        public Curve Curve
        {
            get => _curve;
            set => _curve = value;
        }

        public List<Curve> PresentationCurves
        {
            get => _presentationCurves;
            set => _presentationCurves = value;
        }

        public List<VertexPoint> BoundVertexPoints
        {
            get
            {
                return _boundVertexPoints;
            }
            set => _boundVertexPoints = value;
        }

        /// <summary>
        /// StartStation and EndStation both start at 0 and are not checked against each other or
        /// against the curve length here.
        /// </summary>
        public double StartStation
        {
            get => _startStation;
            set => _startStation = value;
        }

        public double EndStation
        {
            get => _endStation;
            set => _endStation = value;
        }

        /// <summary>
        /// -1 means the curve has not been numbered in the route yet.
        /// </summary>
        public int Index
        {
            get => _index;
            set => _index = value;
        }

        /// <summary>
        /// Where the curve starts along the alignment, as a part of its length (0 for the first).
        /// </summary>
        public double NormalizedParameter { get; set; }

        /// <summary>
        /// The curves drawn for it: its presentation curves.
        /// </summary>
        public IEnumerable<Curve> Curves => PresentationCurves;

        /// <summary>
        /// True when no piece of its presentation is steeper than the slope the tool allows
        /// (GeometrySettings.MaximumSlopeInDegrees).
        /// </summary>
        public bool isApplicable => PresentationCurves.All(curve =>
            Math.Atan2(Math.Abs(curve.GetEndPoint(1).Z - curve.GetEndPoint(0).Z),
                new XYZ(curve.GetEndPoint(1).X - curve.GetEndPoint(0).X, curve.GetEndPoint(1).Y - curve.GetEndPoint(0).Y, 0).GetLength())
            * 180 / Math.PI <= AlignmentCreator.Geometry.GeometrySettings.MaximumSlopeInDegrees);

        #endregion Реализация интерфейса        
    }
}
