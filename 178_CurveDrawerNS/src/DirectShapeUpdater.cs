/*
 * Resizes a picked DirectShape by a numeric value. It resolves the reference to a DirectShape in
 * the given document, asks the element manager for that shape's curve, and hands the shape to an
 * updater chosen by the curve's runtime type. A missing value, a reference that is not a
 * DirectShape, or an unsupported curve ends the call with no change.
 */
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

sealed class DirectShapeUpdater : CurveModifierType
{
    private readonly IDirectShapeManager elementProcessor;
    private readonly IToolConfigurator shortcut;
    private readonly IElementSplitter creatorChain;
    private Document doc;
    private double val;


    public DirectShapeUpdater(IDirectShapeManager elementProcessor, IToolConfigurator shortcut, IElementSplitter creatorChain)
    {

        this.elementProcessor = elementProcessor;
        this.shortcut = shortcut;
        this.creatorChain = creatorChain;
    }

    public void UpdateDirectShape(Document doc, Reference pickedOne, double? value, CurveModifyOptions options)
    {
        if (value == null)
        {
            return;
        }
        // Init must run before GetDirectShape, which reads the document stored here.
        this.Init(doc);
        DirectShape ds = this.GetDirectShape(pickedOne);
        if (ds == null)
        {
            return;
        }
        Curve curve = this.GetCurve(ds);

        //函数多态的思想
        DirectShapeUpdateBase curveAssist = this.GetCurveAssist(curve);
        if (curveAssist == null)
        {
            return;
        }
        // The value is passed on unchanged, and how it is applied depends on the chosen updater.
        curveAssist.UpdateShape(ds, value.Value, options);
    }

    /// <summary>
    /// Maps the curve type to its updater: Line, Arc or Ellipse. A null curve or any other curve
    /// type falls to default and yields null, so UpdateDirectShape returns without changing
    /// anything.
    /// </summary>
    private DirectShapeUpdateBase GetCurveAssist(Curve curve)
    {
        Curve currentCurve = curve;
        switch (currentCurve)
        {
            case Line line:
                {
                    return new LineShapeUpdater();
                }
            case Arc arc:
                {
                    return new ArcShapeUpdater();
                }
            case Ellipse ellipse:
                {
                    return new DirectShapeResizer();
                }
            default:
                {
                    return null;
                }
        }
    }

    private Curve GetCurve(DirectShape ds)
    {
        // The curve comes from the element manager by element id, not from the shape's own
        // geometry.
        Curve curve = this.elementProcessor.GetCurve(ds.Id);
        return curve;
    }

    private DirectShape GetDirectShape(Reference pickedOne)
    {
        DirectShape result = this.doc.GetElement(pickedOne) as DirectShape;
        return result;
    }

    private void Init(Document doc)
    {
        this.doc = doc;
        this.val = 0.0032808398950131233;
    }
}
