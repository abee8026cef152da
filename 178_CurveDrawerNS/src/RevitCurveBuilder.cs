/*
 * Turns picked references into curve elements, rewrites their shapes in one transaction, and then
 * passes the results on. Consume finds each reference's element through the shape manager and
 * updates the shapes of the referenced element ids inside a transaction. Only after the commit
 * does it notify listeners, load the original curves into the curve source and complete the tool
 * configurator. An empty list returns before any of these steps.
 */
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.CurveElementManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class RevitCurveBuilder : IReferenceConsumer
{
    /// <summary>
    /// Takes the document and the selection from the application and the services from the
    /// drawer's container.
    /// </summary>
    public RevitCurveBuilder(UIApplication uiApplication)
    {
        // The document is captured once at construction, so the builder stays tied to the document
        // that was active then.
        this.document = uiApplication.ActiveUIDocument.Document;
        this.shapeManager = ServiceLocator.Get<IDirectShapeManager>();
        this.changeNotifier = ServiceLocator.Get<ChangeNotifier>();
        this.curveSource = ServiceLocator.Get<ICurveSource>();
        this.toolConfigurator = ServiceLocator.Get<IToolConfigurator>();
    }

    private readonly Document document;
    private readonly IDirectShapeManager shapeManager;
    private readonly ChangeNotifier changeNotifier;
    private readonly ICurveSource curveSource;
    private readonly IToolConfigurator toolConfigurator;

    public void Consume(IList<Reference> references)
    {
        if (!references.Any())
        {
            return;
        }

        // The elements are looked up before the transaction starts, so their original curves are
        // read before UpdateShape runs.
        List<EnvCurveElement> curveElements = references.Select(ToCurveElement).ToList();
        List<Curve> curves = curveElements.Select(element => element.OriginalCurve).ToList();

        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start("Transaction");
            shapeManager.UpdateShape(references.Select(reference => reference.ElementId).ToList());
            transaction.Commit();
        }

        changeNotifier.RaiseCurvesChanged(curveElements);
        curveSource.LoadCurves(curves);
        toolConfigurator.Complete();
    }

    private EnvCurveElement ToCurveElement(Reference reference)
    {
        return shapeManager.FindElement(reference);
    }
}
