using ResultingSurfaceIoC.Entities.SaveDialogNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Has no members; it exists to fulfil the ISaveDialog contract.
/// </summary>
internal sealed class DefaultSaveDialog : ISaveDialog
{
    #region CONSTRUCTOR

    public DefaultSaveDialog()
    {
    }

    #endregion CONSTRUCTOR

    /// <summary>
    /// The shipped tool saves no debug copy of the document (MakeResultSurfaceModelessWhenDebug's dialog).
    /// </summary>
    public void Show(Autodesk.Revit.DB.Document doc)
    {
    }
}
