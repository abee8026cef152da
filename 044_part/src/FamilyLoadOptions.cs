/*
 * Answers Revit's family-reload prompts by always continuing the load and overwriting parameter
 * values, whether or not the family is in use; shared families take the project's version.
 */
using Autodesk.Revit.DB;

internal sealed class FamilyLoadOptions : IFamilyLoadOptions
{
	public FamilyLoadOptions()
	{
	}

	bool IFamilyLoadOptions.OnFamilyFound(bool familyInUse, out bool overwriteParameterValues)
	{
		bool result;
		if (!familyInUse)
		{
			overwriteParameterValues = true;
			result = true;
		}
		else
		{
			overwriteParameterValues = true;
			result = true;
		}
		return result;
	}

	bool IFamilyLoadOptions.OnSharedFamilyFound(Autodesk.Revit.DB.Family sharedFamily, bool familyInUse, out Autodesk.Revit.DB.FamilySource source, out bool overwriteParameterValues)
	{
		bool result;
		if (!familyInUse)
		{
			// FamilySource.Project tells Revit to keep the shared family definition already in the
			// project rather than the one being loaded.
			source = Autodesk.Revit.DB.FamilySource.Project;
			overwriteParameterValues = true;
			result = true;
		}
		else
		{
			source = Autodesk.Revit.DB.FamilySource.Project;
			overwriteParameterValues = true;
			result = true;
		}
		return result;
	}
}
