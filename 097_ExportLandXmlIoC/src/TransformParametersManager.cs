using Autodesk.Revit.DB;

/// <summary>
/// LandXML writer holding a transaction-making gate plus the document, the link transform and a
/// geometry visualization transform.
/// </summary>
internal sealed class TransformParametersManager : ILandXmlWriter
{
    private readonly IApplicationGate _transactionMaker;
    private Document _document;
    private Transform _geometryVisualizationTransform;
    private Transform _linkTransform;

    public TransformParametersManager(IApplicationGate transactionMaker)
    {
        _transactionMaker = transactionMaker;
    }
}
