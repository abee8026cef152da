/*
 * Keeps a document context, a face selector, an element highlighter and a visibility controller
 * for a UI initializer, all passed in through the constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class EditToolContext: IUIInitializer
{
    private readonly IDocumentContext _documentContext;
    private readonly IFaceSelector _subTransaction;
    private readonly IElementHighlighter _sunTransaction;
    private readonly IVisibilityController _boolLinkedWallsInstancesCollector;
    /// <summary>
    /// These fields are not nullable but the constructor leaves them unassigned, so they hold null
    /// until something sets them.
    /// </summary>
    private UIDocument _uiDocument;
    private Document _document;

    public EditToolContext(IDocumentContext documentContext, IFaceSelector subTransaction, IElementHighlighter sunTransaction, IVisibilityController boolLinkedWallsInstancesCollector)
    {
        _documentContext = documentContext;
        _subTransaction = subTransaction;
        _sunTransaction = sunTransaction;
        _boolLinkedWallsInstancesCollector = boolLinkedWallsInstancesCollector;
    }
}
