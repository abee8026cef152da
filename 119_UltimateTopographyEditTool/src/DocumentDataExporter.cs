/*
 * Reads and writes the tool's saved session state for a Revit document by splitting it across
 * seven injected stores. GetArtifacts asks each store for its part and fills a new SessionState.
 * SetArtifacts takes each part back out of a SessionState and hands it to the same store. Each
 * private Read/Write pair uses a single store, so data written by SetArtifacts is read back by
 * GetArtifacts from the same place.
 */
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class DocumentDataExporter
    : IArtifactStore
{
    private readonly IRecordStore2 _recordStore2;
    private readonly IInfoStore _infoStore;
    private readonly ISettingsStore22 _settingsStore;
    private readonly IPreviewStore _previewStore;
    private readonly IRecordStore _recordStore;
    private readonly ITransactionStore _transactionStore;
    private readonly IToolDataStore _toolDataStore;

    public DocumentDataExporter(
        IRecordStore recordStore,
        ITransactionStore transactionStore,
        IToolDataStore toolDataStore,
        IRecordStore2 recordStore2,
        IInfoStore infoStore,
        ISettingsStore22 settingsStore,
        IPreviewStore previewStore)
    {
        _recordStore2 = recordStore2;
        _infoStore = infoStore;
        _settingsStore = settingsStore;
        _previewStore = previewStore;
        _recordStore = recordStore;
        _transactionStore = transactionStore;
        _toolDataStore = toolDataStore;
    }

    /// <summary>
    /// Builds a fresh SessionState on every call, so results are not shared between calls; each of
    /// the seven parts holds whatever its store returns for this document.
    /// </summary>
    public SessionState GetArtifacts(
        Document hostModelDocument)
    {
        var result = new SessionState();

        result.SetCoreData(ReadCoreData(hostModelDocument));
        result.SetOptions(ReadOptions(hostModelDocument));
        result.SetColors(ReadColors(hostModelDocument));
        result.SetLineStyles(ReadLineStyles(hostModelDocument));
        result.SetLayers(ReadLayers(hostModelDocument));
        result.SetViews(ReadViews(hostModelDocument));
        result.SetPatterns(ReadPatterns(hostModelDocument));

        return result;
    }

    /// <summary>
    /// The patterns part is the SplitLineSettings kept in the preview store.
    /// </summary>
    private SplitLineSettings ReadPatterns(
        Document hostModelDocument)
    {
        return _previewStore.GetPreviewStore(hostModelDocument);
    }

    /// <summary>
    /// The views part is the FaceElevationOptions from the settings store.
    /// </summary>
    private FaceElevationOptions ReadViews(
        Document hostModelDocument)
    {
        return _settingsStore.GetSettings(hostModelDocument);
    }

    /// <summary>
    /// The layers part is the ContourOptions from the info store.
    /// </summary>
    private ContourOptions ReadLayers(
        Document hostModelDocument)
    {
        return _infoStore.GetInfo(hostModelDocument);
    }

    /// <summary>
    /// Line-style data is the AddLinesOptions held in the second record store, not the first one
    /// used for core data.
    /// </summary>
    private AddLinesOptions ReadLineStyles(
        Document hostModelDocument)
    {
        return _recordStore2.GetRecords(hostModelDocument);
    }

    /// <summary>
    /// The part called colors here is the ElevationSettings2 kept in the tool data store.
    /// </summary>
    private ElevationSettings2 ReadColors(
        Document hostModelDocument)
    {
        return _toolDataStore.GetToolData(hostModelDocument);
    }

    /// <summary>
    /// The options part is the ElevationOrigin kept in the transaction store.
    /// </summary>
    private ElevationOrigin ReadOptions(
        Document hostModelDocument)
    {
        return _transactionStore.GetTransactions(hostModelDocument);
    }

    private ElevationSettings3 ReadCoreData(
        Document hostModelDocument)
    {
        return _recordStore.GetRecords(hostModelDocument);
    }

    /// <summary>
    /// Writes the seven parts in the same order GetArtifacts reads them. A store that throws stops
    /// the sequence, leaving the parts before it written and the rest untouched.
    /// </summary>
    public void SetArtifacts(
        Document hostModelDocument,
        SessionState data)
    {
        WriteCoreData(hostModelDocument, data);
        WriteOptions(hostModelDocument, data);
        WriteColors(hostModelDocument, data);
        WriteLineStyles(hostModelDocument, data);
        WriteLayers(hostModelDocument, data);
        WriteViews(hostModelDocument, data);
        WritePatterns(hostModelDocument, data);
    }

    private void WritePatterns(
        Document hostModelDocument,
        SessionState data)
    {
        _previewStore.SetPreviewStore(hostModelDocument, data.GetPatterns());
    }

    private void WriteViews(
        Document hostModelDocument,
        SessionState data)
    {
        _settingsStore.SetSettings(hostModelDocument, data.GetViews());
    }

    private void WriteLayers(
        Document hostModelDocument,
        SessionState data)
    {
        _infoStore.SetInfo(hostModelDocument, data.GetLayers());
    }

    private void WriteLineStyles(
        Document hostModelDocument,
        SessionState data)
    {
        _recordStore2.SetRecords(hostModelDocument, data.GetLineStyles());
    }

    private void WriteColors(
        Document hostModelDocument,
        SessionState data)
    {
        _toolDataStore.SetToolData(hostModelDocument, data.GetColors());
    }

    private void WriteOptions(
        Document hostModelDocument,
        SessionState data)
    {
        _transactionStore.SetTransactions(hostModelDocument, data.GetOptions());
    }

    private void WriteCoreData(
        Document hostModelDocument,
        SessionState data)
    {
        _recordStore.SetRecords(hostModelDocument, data.GetCoreData());
    }
}
