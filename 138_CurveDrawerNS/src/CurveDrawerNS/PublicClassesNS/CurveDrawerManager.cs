using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using System.Windows.Controls;
using CurveDrawerNS.Entities.WindowObjectsDrawerNS;
using CurveDrawerNS.XAML.MVVM.Models;
using CurveDrawerNS.CommandsNS;
using static Autodesk.Revit.UI.TaskDialogResult;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManager;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Extensions.SystemNumerics;
using CurveDrawerNS.XAML.MVVM.Controllers;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.ApplicationControllerNS;
using CurveDrawerNS.Entities.PreviewNS;
using WindowScaler.ValueConverters;
using CurveDrawerNS.Extensions.RevitStyled;
using System.Collections.Immutable;
using Autodesk.GenericToolkit;
using Autodesk.MeshProcessing;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS.Entities.Data;
using CurveDrawerNS.Entities.SnapManagerNS;
using CurveDrawerNS.DataManagers;
using CurveDrawerNS.Implementations.TransactionManager;
using CurveDrawerNS.Implementations.UIApplicationManager;
using Autodesk.Windows;
using CurveDrawerNS.Entities.SelectionProviderNS.CurveElementGraphicsStyles;
using ComboBoxEx = Autodesk.Windows.ComboBoxEx;
using CurveDrawerNS.Entities.VersionCheckerNS;

namespace CurveDrawerNS.PublicClassesNS;

/// <summary>
/// Public facade that holds the UI controls, the selection provider and the options of one curve
/// drawer.
/// </summary>
public class CurveDrawerManager
{
    private UserControl _mainUserControl;
    /// <summary>
    /// The controls and the provider can only be assigned from inside this class; from outside they
    /// are read-only.
    /// </summary>
    public UserControl MainUserControl => _mainUserControl;
    private void SetMainUserControl(UserControl value) => _mainUserControl = value;

    private UserControl _additionalUserControl;
    public UserControl AdditionalUserControl => _additionalUserControl;
    private void SetAdditionalUserControl(UserControl value) => _additionalUserControl = value;

    private ICurveDrawerSelectionProvider _curveDrawerSelectionProvider;
    public ICurveDrawerSelectionProvider CurveDrawerSelectionProvider => _curveDrawerSelectionProvider;
    private void SetCurveDrawerSelectionProvider(ICurveDrawerSelectionProvider value) => _curveDrawerSelectionProvider = value;
    
    private CurveDrawerManagerOptions _options;
    public CurveDrawerManagerOptions Options => _options;
    private void SetOptions(CurveDrawerManagerOptions value) => _options = value;


    /// <summary>
    /// With no options passed, defaults are created, so Options is never null after construction.
    /// </summary>
    public CurveDrawerManager(CurveDrawerManagerOptions options = null) 
    {
        SetOptions(options ?? new CurveDrawerManagerOptions());
    }
    
    /// <summary>
    /// Assigning through Options also raises ToggleButtonElementChanged, so subscribers learn about
    /// the new button.
    /// </summary>
    private void SetToggleButton(object value) 
    {
        if (Options != null) {
            Options.ToggleButtonElement = value;
        }
    }
    
    /// <summary>
    /// Goes through the option setter, so IsUndoRedoChanged fires with the new value.
    /// </summary>
    private void SetIsUndoRedoEnabled(object value) 
    {
        if (Options != null)
        {
            Options.IsUndoRedoEnabled = value;
        }
    }
}
