/*
 * Keeps a colour-analysis panel in step with the view mesh. The analysis type, the schemas offered
 * for that type and the selected schema each push their changes to the mesh controller and the
 * segment editor, then raise PropertyChanged. Switching analysis off stores the current type and
 * sets None, and switching it on restores the stored type. A type change refilters ComboBoxItems
 * and reselects the schema last chosen for that type, so Elevation and Slope each keep their own
 * range schema.
 */
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using ColorAnalyseCommonSchemas.Misc;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class AnalysisViewModel : INotifyPropertyChanged
{        
    /// <summary>
    /// Holds the last schema picked while Elevation was active. On a type change, every type other
    /// than Slope reads this field.
    /// </summary>
    private EnvRangeSchema _StandardSchema;
    /// <summary>
    /// Holds the last schema picked while Slope was active.
    /// </summary>
    private EnvRangeSchema _AlternateSchema;
    private bool _IsColorAnalys;
    private AnalysType _ColorAnalysType;
    private readonly IList<EnvRangeSchema> _AllSchemas;
    private IList<EnvRangeSchema> _ComboBoxItems;
    private EnvRangeSchema _SelectedSchema;
    private AnalysType _PreviousAnalysType;
    private readonly IViewMeshController _ViewMeshController;
    private readonly bool _IsHighlightMenagerOpen;
    private readonly ISegmentEditor _SegmentEditor;
    /// <summary>
    /// Is true only while ComboBoxItems is being replaced. Any SelectedSchema write made during the
    /// swap is therefore not pushed to SetRangeSchema or CheckSegments.
    /// </summary>
    private bool _IsUpdatingItems;
    private readonly UIApplication _UiApplication;

    public event PropertyChangedEventHandler PropertyChanged;

    public bool IsColorAnalys
    {
        get
        {
            return _IsColorAnalys;
        }
        set
        {
            _IsColorAnalys = value;
            // Example: turning analysis off while Slope is active stores Slope, sets None and
            // checks segments. Turning it back on restores Slope and reselects the last Slope
            // schema.
            if (!IsColorAnalys)
            {
                _PreviousAnalysType = ColorAnalysType;
                ColorAnalysType = AnalysType.None;
            }
            else
            {
                ColorAnalysType = _PreviousAnalysType;
            }
            OnPropertyChanged(ConstantDecoder.Decode(609420847));
        }
    }

    public AnalysType ColorAnalysType
    {
        get
        {
            return _ColorAnalysType;
        }
        set
        {
            _ColorAnalysType = value;
            _ViewMeshController.SetAnalysisType(ColorAnalysType);
            if (!ColorAnalysType.Equals(AnalysType.None))
            {
                _IsUpdatingItems = true;
                ComboBoxItems = _AllSchemas.Where(IsSchemaOfCurrentType).ToList();
                _IsUpdatingItems = false;
                EnvRangeSchema schema;
                // Slope reads its own remembered schema and every other type reads the Elevation
                // one. If nothing is remembered, the first filtered item is used, and an empty
                // filtered list leaves the selection null.
                if (!ColorAnalysType.Equals(AnalysType.Slope))
                {
                    schema = _StandardSchema ?? ComboBoxItems.FirstOrDefault();
                }
                else
                {
                    schema = _AlternateSchema ?? ComboBoxItems.FirstOrDefault();
                }
                // This runs after _IsUpdatingItems is cleared, so the assignment does reach
                // SetRangeSchema and CheckSegments unless the highlight manager is open.
                SelectedSchema = schema;
            }
            else if (!_IsHighlightMenagerOpen)
            {
                _SegmentEditor.CheckSegments();
            }
            OnPropertyChanged(ConstantDecoder.Decode(609420891));
        }
    }

    public IList<EnvRangeSchema> ComboBoxItems
    {
        get
        {
            return _ComboBoxItems;
        }
        set
        {
            _ComboBoxItems = value;
            OnPropertyChanged(ConstantDecoder.Decode(609425416));
        }
    }

    public EnvRangeSchema SelectedSchema
    {
        get
        {
            return _SelectedSchema;
        }
        set
        {
            _SelectedSchema = value;
            switch (ColorAnalysType)
            {
                case AnalysType.Elevation:
                    _StandardSchema = value;
                    break;
                case AnalysType.Slope:
                    _AlternateSchema = value;
                    break;
            }
            if (!_IsUpdatingItems && !_IsHighlightMenagerOpen)
            {
                _ViewMeshController.SetRangeSchema(SelectedSchema);
                _SegmentEditor.CheckSegments();
            }
            OnPropertyChanged(ConstantDecoder.Decode(609420865));
        }
    }
}
