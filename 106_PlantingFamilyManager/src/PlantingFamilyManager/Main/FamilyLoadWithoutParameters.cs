using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Reloads a family that is already in the document but keeps the parameter values the
    /// project has given its types (the family's own values are not written over them).
    /// </summary>
    internal sealed class FamilyLoadWithoutParameters : IFamilyLoadOptions
    {
        bool IFamilyLoadOptions.OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
        {
            overwriteParameterValues = false;
            return true;
        }

        bool IFamilyLoadOptions.OnSharedFamilyFound(Family sharedFamily, bool familyInUse, out FamilySource source, out bool overwriteParameterValues)
        {
            source = FamilySource.Project;
            overwriteParameterValues = false;
            return true;
        }
    }
}
