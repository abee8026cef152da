using System.ComponentModel;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#nullable enable

/// An undo and redo user control frame work element view model.  
internal sealed class UndoRedoViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// A shared instance that is created on first GetInstance. ResetInstance clears it, so the next
    /// call builds a fresh one.
    /// </summary>
    public static UndoRedoViewModel? instance; //!< The default

    private readonly IAppHost host; //!< The application host

    /// <summary>   Gets. </summary>
    /// <returns>   A UndoRedoViewModel. </returns>
    ///-------------------------------------------------------------------------------------------------
    public static UndoRedoViewModel GetInstance() => EnsureInstance();

    /// <summary>   Quits this object. </summary>
    ///-------------------------------------------------------------------------------------------------
    public static void ResetInstance() => instance = null;

    /// <summary>   Gets. </summary>
    /// <returns>   A UndoRedoViewModel. </returns>
    ///-------------------------------------------------------------------------------------------------
    private static UndoRedoViewModel EnsureInstance()
    {
        // Created lazily and reused after that. Nothing here guards against concurrent first
        // calls.
        if (instance is null)
        {
            instance = new UndoRedoViewModel();
        }

        return instance;
    }

    #region INotifyPropertyChanged

    /// -------------------------------------------------------------------------------
    /// <inheritdoc />
    /// <summary>Occurs when a property value changes.</summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    ///     Invokes the property changed.
    ///     From ReSharper.
    /// </summary>
    /// <param name="propertyName">
    ///     <see cref="string"/>
    ///     object containing the name
    ///     of the property that changed.
    /// </param>
    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged(string propertyName) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    #endregion

    private string undoPathUri; //!< URI of the undo path

    /// <summary>   Gets or sets URI of the undo path. </summary>
    /// <value> The undo path URI. </value>
    public string UndoPathUri
    {
        get => undoPathUri;
        set
        {
            undoPathUri = value;
            OnPropertyChanged(nameof(UndoPathUri));
        }
    }

    private string redoPathUri; //!< URI of the redo path

    /// <summary>   Gets or sets URI of the redo path. </summary>
    /// <value> The redo path URI. </value>
    public string RedoPathUri
    {
        get => redoPathUri;
        set
        {
            redoPathUri = value;
            OnPropertyChanged(nameof(RedoPathUri));
        }
    }

    /// <summary>   Undoes the command. </summary>
    /// <value> The undo command. </value>
    public RelayCommand UndoCommand =>
        new RelayCommand(OnUndo);

    /// <summary>   Undoes the given o. </summary>
    /// <param name="o">    An object to process. </param>
    ///-------------------------------------------------------------------------------------------------
    private void OnUndo(object? o)
    {
        // The flag is checked here as well, so a command invoked while disabled does nothing.
        if (IsUndoEnabled is false)
        {
            return;
        }

        // While the host is running, undo shuts it down instead of sending an Undo request to the
        // document.
        if (host.IsRunning())
        {
            host.Shutdown();
        }
        else
        {
            ServiceContainer.GetActiveUIDocument()
                            .SetOption(CommandId.Undo);
            // The request is queued through the external handler, so the document change runs in
            // the host's context rather than directly from the view.
            ServiceContainer
               .GetExternalHandler()
               .ExecuteExecutable();
        }
    }

    private bool isUndoEnabled; //!< is undo enabled

    /// <summary>   Gets or sets a value indicating whether this object is undo enabled. </summary>
    /// <value> True if this object is undo enabled, false if not. </value>
    public bool IsUndoEnabled
    {
        get => isUndoEnabled;
        set
        {
            isUndoEnabled = value;
            OnPropertyChanged(nameof(IsUndoEnabled));
        }
    }

    private bool isRedoEnabled; //!< Indicates whether this object is redo enabled

    /// <summary>   Gets or sets a value indicating whether this object is redo enabled. </summary>
    /// <value> True if this object is redo enabled, false if not. </value>
    public bool IsRedoEnabled
    {
        get => isRedoEnabled;
        set
        {
            isRedoEnabled = value;
            OnPropertyChanged(nameof(IsRedoEnabled));
        }
    }

    /// <summary>   Redoes the command. </summary>
    /// <value> The redo command. </value>
    public RelayCommand RedoCommand =>
        new RelayCommand(OnRedo);

    /// <summary>   Redoes the given o. </summary>
    /// <param name="o">    An object to process. </param>
    ///-------------------------------------------------------------------------------------------------
    private void OnRedo(object? o)
    {
        if (IsRedoEnabled is false)
        {
            return;
        }

        // While the host is running, redo starts it up instead of sending a Redo request to the
        // document.
        if (host.IsRunning())
        {
            host.Startup();
        }
        else
        {
            ServiceContainer.GetActiveUIDocument()
                            .SetOption(CommandId.Redo);
            ServiceContainer
               .GetExternalHandler()
               .ExecuteExecutable();
        }
    }

    /// <summary>   Executes. </summary>
    /// <param name="o">    True to show, false to hide. </param>
    ///-------------------------------------------------------------------------------------------------
    public void SetUndoEnabled(bool o)
    {
        // The property setter raises the notification that bound controls react to.
        IsUndoEnabled = o;
    }

    /// <summary>   Executes. </summary>
    /// <param name="o">    True to show, false to hide. </param>
    ///-------------------------------------------------------------------------------------------------
    public void SetRedoEnabled(bool o)
    {
        // The property setter raises the notification that bound controls react to.
        IsRedoEnabled = o;
    }
}
