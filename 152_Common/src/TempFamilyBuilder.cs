/*
 * Creates a new family document from a template path built around the host application's version
 * number, saves it to a randomly named temporary file, adds cutting free-form solids to it and
 * loads it into a project. Callers construct it, add solids, call SaveTempFile and then
 * LoadSymbol, and every method works on the same family document.
 */
using System.Linq;

internal sealed class TempFamilyBuilder
{
	private Autodesk.Revit.DB.Document familyDocument = null;

	/// <summary>
	/// GetRandomFileName supplies a random part, with one substring removed, so separate builders
	/// rarely share a file name.
	/// </summary>
	public System.String TempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Strings.ki(1198405641) + System.IO.Path.GetRandomFileName().Replace(Strings.ki(1198405661), System.String.Empty) + Strings.ki(1198405733));

	public TempFamilyBuilder(Autodesk.Revit.DB.Document document)
	{
		string text = Strings.ki(1198405736) + document.Application.VersionNumber.ToString() + Strings.ki(1198406017);
		familyDocument = document.Application.NewFamilyDocument(text);
		// OverwriteExistingFile lets later saves reuse the same path, and at most one backup is
		// kept.
		familyDocument.SaveAs(TempPath, new Autodesk.Revit.DB.SaveAsOptions
		{
			OverwriteExistingFile = true,
			MaximumBackups = 1
		});
	}

	public void AddFreeFormSolid(Autodesk.Revit.DB.Solid solid)
	{
		// Edits to the family document need their own transaction, which is committed before the
		// family is saved or loaded.
		using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(familyDocument))
		{
			transaction.Start(Strings.ki(1198406113));
			Autodesk.Revit.DB.FreeFormElement freeFormElement = Autodesk.Revit.DB.FreeFormElement.Create(familyDocument, solid);
			// Setting ELEMENT_IS_CUTTING to 1 makes the free-form element a void, and
			// FAMILY_ALLOW_CUT_WITH_VOIDS is turned on for the owning family.
			Autodesk.Revit.DB.Parameter parameter = ((Autodesk.Revit.DB.Element)freeFormElement).get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ELEMENT_IS_CUTTING);
			parameter.Set(1);
			Autodesk.Revit.DB.Parameter parameter2 = ((Autodesk.Revit.DB.Element)familyDocument.OwnerFamily).get_Parameter(Autodesk.Revit.DB.BuiltInParameter.FAMILY_ALLOW_CUT_WITH_VOIDS);
			parameter2.Set(1);
			transaction.Commit();
		}
	}

	public void SaveTempFile()
	{
		familyDocument.SaveAs(TempPath, new Autodesk.Revit.DB.SaveAsOptions
		{
			OverwriteExistingFile = true,
			MaximumBackups = 1
		});
	}

	public Autodesk.Revit.DB.FamilySymbol LoadSymbol(Autodesk.Revit.DB.Document document)
	{
		Autodesk.Revit.DB.Family family = familyDocument.LoadFamily(document, new SilentFamilyLoadOptions());
		// Only the first symbol of the loaded family is returned.
		Autodesk.Revit.DB.FamilySymbol result = document.GetElement(family.GetFamilySymbolIds().First()) as Autodesk.Revit.DB.FamilySymbol;
		return result;
	}
}
