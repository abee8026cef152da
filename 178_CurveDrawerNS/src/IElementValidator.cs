using Autodesk.Revit.DB;
using System.Collections.Generic;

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
