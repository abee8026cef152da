/*
 * Runs an interactive face-picking loop over the active Revit document. OnInitialize stores the
 * active UI document and document and collects faces for the whole document before MainPart
 * starts, so that order must be kept. MainPart repeats HandleStep until it returns true. Only the
 * selection command returns false, so selecting keeps the loop going while every other command
 * ends it. Each pick collects the faces of the picked reference, queries topo points within their
 * combined bounds, keeps only FacePair points and hands them to the surface linker.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class FaceSelectionController : IAppInitializerLegacy
{
    private readonly ISelectionFilterFactory _selectionFilterFactory;
    private readonly IFaceCollector _faceCollector;
    private readonly IRectangleIndexer _rectangleIndexer;
    private readonly ITopoPointManager _topoPointManager;
    private readonly ISurfaceFaceLinker _surfaceFaceLinker;
    private readonly IEditorContext _editorContext;
    private readonly IEditCommandRunner _commandRunner;
    /// <summary>
    /// Both fields are set in PrepareThings and are null before OnInitialize runs.
    /// </summary>
    private UIDocument _uiDocument;
    private Document _doc;

    public FaceSelectionController(
        ISelectionFilterFactory factory,
        IFaceCollector faceCollector,
        IRectangleIndexer rectangleIndexer,
        ITopoPointManager topoPointManager,
        ISurfaceFaceLinker surfaceFaceLinker,
        IEditorContext editorContext,
        IEditCommandRunner commandRunner)
    {
        _selectionFilterFactory = factory;
        _faceCollector = faceCollector;
        _rectangleIndexer = rectangleIndexer;
        _topoPointManager = topoPointManager;
        _surfaceFaceLinker = surfaceFaceLinker;
        _editorContext = editorContext;
        _commandRunner = commandRunner;
    }

    public void OnInitialize(UIApplication uiApplication)
    {
        PrepareThings(uiApplication);
        MainPart();
    }

    private void PrepareThings(UIApplication uiApplication)
    {
        _uiDocument = uiApplication.ActiveUIDocument;
        _doc = uiApplication.ActiveUIDocument.Document;
        _faceCollector.CollectFaces(_doc);
    }

    private void MainPart()
    {
        // The body is empty because HandleStep does all the work; the loop ends when HandleStep
        // returns true.
        do
        {
        } while (!HandleStep());
    }

    private bool HandleStep()
    {
        // The command is read again on every step, so changing it in the editor context between
        // picks changes what the next step does.
        switch (_editorContext.GetCommand())
        {
            case CommandId.SELECTION:
                return Select();
            case CommandId.SMOOTTH_FACE:
                // An abort ends the loop after the display is reset to selection mode.
                AbortCommand();
                return true;
            case CommandId.REVERSE_NORMAL_FLAG:
                // Running the command also ends the loop, again after the display is reset to
                // selection mode.
                ExecuteCommand();
                return true;
            case CommandId.UNSMOOTTH_FACE:
                return true;
            case CommandId.REVERSE_NORMAL:
                return true;
            case CommandId.NONE:
                return true;
            default:
                return true;
        }
    }

    private void ExecuteCommand()
    {
        _commandRunner.RunCommand();
        // The reset goes through ServiceLocator's editor context, not through the injected
        // _editorContext field.
        ServiceLocator.GetEditorContext().SetDisplaySettings(CommandId.SELECTION);
    }

    private void AbortCommand()
    {
        _commandRunner.Abort();
        ServiceLocator.GetEditorContext().SetDisplaySettings(CommandId.SELECTION);
    }

    private bool Select()
    {
        Reference refer = SelectReference();

        // When no reference is picked the loop continues, just as it does after a successful pick.
        if (refer == null)
        {
            return false;
        }
        GetFacesAndHighlight(refer);

        return false;
    }

    private void GetFacesAndHighlight(Reference refer)
    {
        IList<Face> faces = _faceCollector.CollectFaces(refer);

        // A null or empty face list skips the point lookup and the linking.
        if (faces == null || !faces.Any())
        {
            return;
        }

        IList<ITopoPoint> selectedFaces = GetFacesWithCorrectModelType(faces);
        _surfaceFaceLinker.LinkFacesToPoints(selectedFaces, faces);
    }

    private IList<ITopoPoint> GetFacesWithCorrectModelType(IList<Face> refer)
    {
        RTree.Rectangle bBox = GetBbox(refer);
        // Only points whose bounds the manager returns for the faces' combined box are considered.
        // Of those, only FacePair points are linked to the faces.
        IList<ITopoPoint> selectedFaces = _topoPointManager
            .ManagePoints(bBox)
            .Where(w => w.ModelType == ModelType.FacePair)
            .ToList();
        return selectedFaces;
    }

    private RTree.Rectangle GetBbox(IList<Face> face)
    {
        return _rectangleIndexer.ComputeBounds(face);
    }
}
