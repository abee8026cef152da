using Autodesk.Revit.DB;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;

/// <summary>
/// Builds solids along the alignment for the given cross-section. It walks stations 3 units apart
/// and extrudes 100 units, with a 0.001 tolerance.
/// </summary>
internal sealed class AlignmentSolidBuilder
{
    private Document _document;
    private EnvAlignment _horizontalEnvAlignment;
    private AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection _crossSection;
    internal Edge Edge;
    internal Element Element;
    private Transform _intersectTransform = Transform.Identity;
    private double ConstTolerance = 0.001;
    /// <summary>
    /// Null means no station has been chosen yet.
    /// </summary>
    private double? _station;
    private double _stationStep = 3;
    private double _extrusionDistance = 100;
    private CutType _cutType = CutType.SideFaceCut;

    /// <summary>Конструктор</summary>
    /// <param name="document">Активный документ</param>
    /// <param name="inputAlignment">Ось проекта</param>
    /// <param name="selectedCrossSection">Текущий поперечник</param>
    public AlignmentSolidBuilder(Document document, EnvAlignment inputAlignment, AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection selectedCrossSection)
    {
        _document = document;
        _horizontalEnvAlignment = inputAlignment;
        _crossSection = selectedCrossSection;
    }
}
