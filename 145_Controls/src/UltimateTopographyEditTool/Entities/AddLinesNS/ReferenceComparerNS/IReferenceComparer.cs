using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
/// <summary>
/// Description for IReferenceComparer.
/// </summary>
public interface IReferenceComparer
{
    /// <summary>
    /// Implementations decide what makes two references match; the signature only fixes that the
    /// result is a yes or no answer.
    /// </summary>
    bool Compare(Reference reference1, Reference reference2);
}
