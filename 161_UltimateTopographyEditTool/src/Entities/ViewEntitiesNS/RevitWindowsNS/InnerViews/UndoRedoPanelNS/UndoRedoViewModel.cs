/*
 * Holds the undo/redo button state for the panel in a lazily created singleton that WPF bindings
 * observe through PropertyChanged. Creating the instance registers it with
 * IoCContainer.UndoRedoManager and resolves the sketch editor that commands are forwarded to. The
 * Undo and Redo commands do nothing while their enabled flag is false. Outside sketch edit mode
 * they store a pending post-action and send Esc instead of acting, and inside it they call
 * UndoLast or RedoLast directly. The enabled flags are set from outside through SetUndoEnabled and
 * SetRedoEnabled.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.UndoRedoPanelNS;

internal class UndoRedoViewModel : INotifyPropertyChanged
{
    // Реализация Singleton
    public static UndoRedoViewModel? _instance;
    
    public static UndoRedoViewModel Instance
    {
        get => GetOrCreateInstance();
    }
    
    /// <summary>
    /// Only clears the field, so the next read of Instance builds a new view model, and that view
    /// model registers itself with the undo/redo manager again.
    /// </summary>
    public static void ResetInstance()
    {
        _instance = null;
    }
    
    private static UndoRedoViewModel GetOrCreateInstance()
    {
        if (_instance == null)
        {
            _instance = new UndoRedoViewModel();
        }
        return _instance;
    }
    public event PropertyChangedEventHandler? PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public UndoRedoViewModel()
    {
        IsRedoEnabled = false;
        IsUndoEnabled = false;
        IoCContainer.UndoRedoManager.SetViewModel(this);
        _curveDrawerEditSketch = IoCContainer.ResolveMain<ICurveDrawerEditSketch>();
    }

    private string _undoPathUri;
    public string UndoPathUri
    {
        get => _undoPathUri;
        set
        {
            _undoPathUri = value;
            OnPropertyChanged();
        }
    }
    private string _redoPathUri;
    public string RedoPathUri
    {
        get => _redoPathUri;
        set
        {
            _redoPathUri = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// A new RelayCommand is built on every read of this property, and no can-execute delegate is
    /// passed, so the enabled flag is checked inside Undo instead.
    /// </summary>
    public RelayCommand UndoCommand => new RelayCommand(Undo, null);
    private void Undo(object? obj)
    {
        if (!IsUndoEnabled)
            return;

        // No undo runs in this branch: the StartUndo post-action is stored and Esc is sent, which
        // leaves the undo to whatever later reads CurrentState.PostAction.
        if (!_curveDrawerEditSketch.IsInEditSketchMode())
        {
            IoCContainer.CurrentState.PostAction = PostAction.StartUndo;
            IoCContainer.PressKey.Esc();
            return;
        }
        
        _curveDrawerEditSketch.UndoLast();
    }
    public RelayCommand RedoCommand => new RelayCommand(Redo, null);
    private void Redo(object? obj)
    {
        if (!IsRedoEnabled)
            return;
        
        // As in Undo, the redo is deferred through the StartRedo post-action and an Esc key press.
        if (!_curveDrawerEditSketch.IsInEditSketchMode())
        {
            IoCContainer.CurrentState.PostAction = PostAction.StartRedo;
            IoCContainer.PressKey.Esc();
            return;
        }

        _curveDrawerEditSketch.RedoLast();
    }

    public void SetUndoEnabled(bool isActive)
        => IsUndoEnabled = isActive;
    public void SetRedoEnabled(bool isActive)
        => IsRedoEnabled = isActive;

    private bool _isUndoEnabled;
    public bool IsUndoEnabled
    {
        get => _isUndoEnabled;
        set
        {
            _isUndoEnabled = value;
            OnPropertyChanged();
        }
    }
    private bool _isRedoEnabled;
    public bool IsRedoEnabled
    {
        get => _isRedoEnabled;
        set
        {
            _isRedoEnabled = value;
            OnPropertyChanged();
        }

    }

    private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;
}
