using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Checks that elements meet the rules for a classification kind.
/// </summary>
internal interface IElementValidator
{
    void Validate();
    /// <summary>
    /// Returns false when any element fails the check.
    /// </summary>
    bool Validate(Document document, ClassificationKind classificationKind, IList<ElementId> elementIds);
}
