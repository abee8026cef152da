using Autodesk.Revit.DB;

internal sealed class DrapePreview
{
    private Autodesk.Revit.DB.Document _document;
    private Autodesk.Revit.UI.UIDocument _uiDocument;
    private AlignmentCreator.Common.Modes.EditMode.Management.EditMode _editMode;

    /// <summary>
    /// Preview geometry uses magenta so it stands out from the alignment.
    /// </summary>
    private Autodesk.Revit.DB.Color _previewColor = new Autodesk.Revit.DB.Color(255, 0, 255);

    /// <summary>
    /// The element showing the drape preview; it is null until a preview is built.
    /// </summary>
    public Autodesk.Revit.DB.DirectShape PreviewShape;

    public DrapePreview(Autodesk.Revit.DB.Document document, AlignmentCreator.Common.Modes.EditMode.Management.EditMode editMode)
    {
        _document = document;
        _uiDocument = new Autodesk.Revit.UI.UIDocument(document);
        _editMode = editMode;
    }
}
