using Autodesk.Revit.DB;
namespace AlignmentCreator; // the tool's own family load options: other parts hold global names of the same name

/// <summary>
/// Family load options that never overwrite existing parameter values.
/// </summary>
internal sealed class FamilyLoadOptions : IFamilyLoadOptions
{
    public bool OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
    {
        overwriteParameterValues = false;
        // Always goes ahead with loading a family that already exists.
        return true;
    }
    public bool OnSharedFamilyFound(Family sharedFamily, bool familyInUse,
                                    out FamilySource source, out bool overwriteParameterValues)
    {

        source = FamilySource.Family;
        overwriteParameterValues = false;
        // Shared families load from the family source only when they are in use.
        return familyInUse;
    }

}
