/*
 * Answers Revit's family-load prompts by always reloading and overwriting parameter values.
 */
using Autodesk.Revit.DB;

internal sealed class FamilyLoadOptions : IFamilyLoadOptions
{
    public bool OnFamilyFound(bool familyInUse, ref bool overwriteParameterValues)
    {
        overwriteParameterValues = true;
        return true;
    }

    public bool OnSharedFamilyFound(Family sharedFamily, bool familyInUse, ref FamilySource source, ref bool overwriteParameterValues)
    {
        // Takes the shared family from the family file being loaded rather than from the project.
        source = FamilySource.Family;
        overwriteParameterValues = true;
        return true;
    }
}
