using AlignmentCreator.Common.Data.Entities.CurveSettingsData;

namespace AlignmentCreator.Common.Data.Enums;

    #region Перечисления
    public enum AlignmentGeometryOperations
    {
        /// <summary>
        /// Нет операций в отношении геометрии трассы
        /// </summary>
        None,
        /// <summary>
        /// Начальное построение трассы
        /// </summary>
        Initial,
        /// <summary>
        /// Изменение направления оси трассы
        /// </summary>
        Flip,
        /// <summary>
        /// Построение вершин
        /// </summary>
        Interpolate,
        /// <summary>
        /// Передавливание на поверхность
        /// </summary>
        Drape,
        /// <summary>
        /// Добавление опорной точки
        /// </summary>
        AddControlPoint,
        /// <summary>
        /// Добавление вершины
        /// </summary>
        AddVertexPoint,
        /// <summary>
        /// Удаление опорной точки
        /// </summary>
        RemoveControlPoint,
        /// <summary>
        /// Удаление вершины
        /// </summary>
        RemoveVertexPoint,
        /// <summary>
        /// Редактирование суммарного уклона вершины
        /// </summary>
        SetVertexElevation,
        /// <summary>
        /// Редактирование радиуса сопряжения вершины
        /// </summary>
        SetVertexArcRadius,
        /// <summary>
        /// Редактирование характерных точек
        /// </summary>
        SetVertexStation,
        /// <summary>
        /// Перемещение опорной точки
        /// </summary>
        ControlPointMove,
        /// <summary>
        /// Редактирование радиусов опорной точки
        /// </summary>
        SetControlPointRadius,
        /// <summary>
        /// Редактирование суммарного уклона опорной точки
        /// </summary>
        SetControlPointElevation,
        /// <summary>
        /// Перемещение сегмента трассы
        /// </summary>
        MoveAlignmentSegment,
        /// <summary>
        /// Редактирование уклона сегмента трассы
        /// </summary>
        SetAlignmentSegmentSlope,
        /// <summary>
        /// Построение сегментов
        /// </summary>
        InterpolateSegments,
        /// <summary>
        /// Построение вершин
        /// </summary>
        InterpolateVertices,
        /// <summary>
        /// Добавление нового поперечника
        /// </summary>
        AddNewCrossSection,
        /// <summary>
        /// Удаление поперечника
        /// </summary>
        RemoveCrossSection,
        /// <summary>
        /// Редактирование станции поперечника
        /// </summary>
        SetCrossSectionStation,
        /// <summary>
        /// Редактирование ширины поперечника
        /// </summary>
        SetCrossSectionWidth,
        /// <summary>
        /// Редактирование уклона ребра поперечника
        /// </summary>
        SetCrossSectionSlope,
        /// <summary>
        /// Редактирование тела поперечника
        /// </summary>
        SetCrossSectionProfile,
        /// <summary>
        /// Редактирование типа поперечника
        /// </summary>
        EditCrossSectionProfile,
        /// <summary>
        /// Редактирование профиля сопряжения
        /// </summary>
        ChangeAssociatedCurve,
        /// <summary>
        /// Редактирование эскиза
        /// </summary>
        EditSketch
    }
    /// <summary>
    /// The member names are spelled as they are; renaming them changes every place that uses them.
    /// </summary>
    public enum OperationResuilt
    {
        /// <summary>
        /// Успешно завершено
        /// </summary>
        Successed,
        /// <summary>
        /// Отменено пользователем
        /// </summary>
        Cancelled,
        /// <summary>
        /// При исполнении произошла ошибка
        /// </summary>
        Failed
    }

    public enum UIAlignmentModes
    {
        /// <summary>
        /// Изначальный
        /// </summary>
        DefaultMode,
        /// <summary>
        /// Режим построения
        /// </summary>
        DrawingMode,
        /// <summary>
        /// Режим выбора элементов
        /// </summary>
        SelectionMode,
        /// <summary>
        /// Режим редактирования
        /// </summary>
        EditMode,
        /// <summary>
        /// Режим работы с поперечниками
        /// </summary>
        CrossSectionsMode,
        /// <summary>
        /// Режим обработки вершин по поверхности
        /// </summary>
        DrapeMode
    }

    public enum DrawingModeState
    {
        WaitingState,
        DrawingState
    }
    public enum CurveType
    {
        None,
        Line,
        ArcWithFixedRadius,
        TangentArc
    }
    public enum ProfileType
    {
        None,
        /// <summary>
        /// Профиль по уклонам
        /// </summary>
        CrossSlope,
        /// <summary>
        /// Профиль по точкам перелома
        /// </summary>
        BreakPoint,
        /// <summary>
        /// Профиль по краю
        /// </summary>
        AlignToEdge,
        FamilySymbolProfile
    }
    
    public enum AlignmentElementType
    {
        ControlPoint,
        Vertex,
        Segment
    }

    /// <summary>
    /// The edit mode's handle shapes, by the names their direct shapes carry.
    /// </summary>
    public enum RoadAlignmentElementType
    {
        GizmoRightArrow,
        GizmoFrontArrow,
        GizmoTopArrow
    }

    public enum GizmoArrowDirections
    {
        /// <summary>
        /// По оси Y
        /// </summary>
        Top,
        /// <summary>
        /// По оси X
        /// </summary>
        Front,
        /// <summary>
        /// По оси Z
        /// </summary>
        Right
    }

    public enum AxisPlane
    {
        /// <summary>
        /// YX - вид сверху
        /// </summary>
        PlaneXY,
        /// <summary>
        /// XZ - вид сбоку
        /// </summary>
        PlaneXZ,
        /// <summary>
        /// YZ - вид с переди
        /// </summary>
        PlaneYZ,
        /// <summary>
        /// Ось X
        /// </summary>
        AxisX,
        /// <summary>
        /// Ось Y
        /// </summary>
        AxisY,
        /// <summary>
        /// Ось Z
        /// </summary>
        AxisZ
    }

    public enum ToolCurveType
    {
        None,
        Lines,
        TangentArcs
    }

    public enum ControlPointStatus
    {
        Vertex,
        ControlPoint,
    }

    public enum DrapeModeOperation
    {
        None,
        /// <summary>
        /// Состояние, когда воспользователь выбирает элементы
        /// </summary>
        Selection,
        /// <summary>
        /// состояние, когда воспользователь выбирает варианты передавливания
        /// </summary>
        ShowPreview,
        /// <summary>
        /// Состояние, когда выполняется передавливание
        /// </summary>
        ApplyDrape
    }
    /// <summary>
    /// Перечисление, содержащее возможные варианты сопряжений
    /// </summary>
    public enum AssociatedSpiralType
    {
        /// <summary>
        /// The numbers 0 to 6 are cast straight into the factory's SpiralType, so they must stay in
        /// step with it. Various (-1) and Arc (7) exist only in this add-in.
        /// </summary>
        Various = - 1,
        Clothoid = 0,
        Bloss = 1,
        CubicParabola = 2,
        Sinusoid = 3,
        SineHalfWave = 4,
        JapaneseCubic = 5,
        Biquadratic = 6,
        Arc = 7
    }
    public enum CrossSectionModeOperation
    {
        None,
        AddNewCrossSection
    }

    public enum EdgeType
    {
        Profile,
        Interior,
        Side
    }

    public enum EditModeOperation
    {
        None,
        AddNewVertexPoint,
        RemoveVertexPoint,
        AddNewControlPoint,
        RemoveControlPoint,
        Interpolate,
        InterpolateSegments,
        InterpolateVertices
    }
    #endregion
