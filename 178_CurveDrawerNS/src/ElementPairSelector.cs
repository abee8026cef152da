/*
 * Collects curve elements two at a time. Once it holds two distinct ones with valid DirectShapes,
 * it passes references to both to TrimExtendCommand.TrimExtendPair and then clears the pair.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.CurveElementManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ElementPairSelector
{
    #region Fields

    private readonly Document doc;

    private EnvCurveElement fCurveElement1;

    private EnvCurveElement fCurveElement2;

    #endregion

    #region Constructors

    public ElementPairSelector(Document doc)
    {
        this.doc = doc;
    }

    #endregion

    #region Public Methods

    public void Reset()
    {
        fCurveElement1 = null;
        fCurveElement2 = null;
    }

    public void PushElement(EnvCurveElement curveElement)
    {
        // Invalid input leaves the held pair untouched.
        if (!CheckElement(curveElement)) return;

        bool checkFirstEnvCurveElement = CheckElement(fCurveElement2);
        bool flag2 = checkFirstEnvCurveElement && CheckElement(fCurveElement1);
        // With both slots full, the older element is dropped and the new one becomes second;
        // otherwise the new element fills the first empty slot.
        if (flag2)
        {
            fCurveElement1 = fCurveElement2;
            fCurveElement2 = curveElement;
        }
        else if (CheckElement(fCurveElement1))
            fCurveElement2 = curveElement;
        else
            fCurveElement1 = curveElement;

        if (!CheckElement(fCurveElement1)) return;
        if (!CheckElement(fCurveElement2)) return;

        // Picking the same DirectShape twice discards both picks.
        if (fCurveElement1.DirectShape.Id.Equals(fCurveElement2.DirectShape.Id))
        {
            Reset();
            return;
        }

        Reference firstRef = new Reference(fCurveElement1.DirectShape);
        Reference secondRef = new Reference(fCurveElement2.DirectShape);
        // A UIDocument is built from the stored document to supply the application for the
        // command.
        UIDocument uidoc = new UIDocument(doc);
        TrimExtendCommand connectDirectShapeAction = new TrimExtendCommand(uidoc.Application, true);

        connectDirectShapeAction.TrimExtendPair(firstRef, secondRef);
        Reset();
    }

    #endregion

    private static bool CheckElement(EnvCurveElement element)
    {
        // False for a null element, a null DirectShape, or an object Revit reports as no longer
        // valid.
        return (element?.DirectShape?.IsValidObject).GetValueOrDefault();
    }
}
