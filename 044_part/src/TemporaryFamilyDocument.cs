/*
 * Builds a scratch family document from a template matched to the Revit version and saves it under
 * a random temporary path. ApplyFreeFormGeometry adds a solid to it as a cutting free-form
 * element. LoadFamilySymbol loads the family as it stands at that moment into a project and
 * returns its first type, so the geometry must be applied before that call.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
internal sealed class TemporaryFamilyDocument
{
	private Document familyDocument = null;
	public string TempPath = Path.Combine(Path.GetTempPath(), StringDecoder.Decode(117545567) + Path.GetRandomFileName().Replace(StringDecoder.Decode(117545547), string.Empty) + StringDecoder.Decode(117545481));
	public TemporaryFamilyDocument(Document document)
	{
		int.TryParse(document.Application.VersionNumber, out int version);
		string templatePath = string.Empty;
		// Templates are tried from the running version down to 2020, and the first one that exists
		// is kept; for version 2024 the loop checks 2024, then 2023, and so on. If the version
		// does not parse, version is 0, the loop never runs and templatePath stays empty. If no
		// template exists, the 2020 candidate is used.
		for (int year = version; year >= 2020; year--)
		{
			templatePath = StringDecoder.Decode(117545907) + year.ToString() + StringDecoder.Decode(117545787);
			if (File.Exists(templatePath))
			{
				break;
			}
		}
		familyDocument = document.Application.NewFamilyDocument(templatePath);
		familyDocument.SaveAs(TempPath, new SaveAsOptions
		{
			OverwriteExistingFile = true,
			MaximumBackups = 1
		});
	}
	public void ApplyFreeFormGeometry(Solid solid)
	{
		using (Transaction transaction = new Transaction(familyDocument))
		{
			transaction.Start(StringDecoder.Decode(117545755));
			FreeFormElement freeForm = FreeFormElement.Create(familyDocument, solid);
			Parameter cuttingParameter = freeForm.get_Parameter(BuiltInParameter.ELEMENT_IS_CUTTING);
			// Both parameters are set to 1, which marks the free-form element as cutting and lets
			// the family be cut with voids.
			cuttingParameter.Set(1);
			Parameter cutWithVoidsParameter = familyDocument.OwnerFamily.get_Parameter(BuiltInParameter.FAMILY_ALLOW_CUT_WITH_VOIDS);
			cutWithVoidsParameter.Set(1);
			transaction.Commit();
		}
	}
	public void SaveFamily()
	{
		familyDocument.SaveAs(TempPath, new SaveAsOptions
		{
			OverwriteExistingFile = true,
			MaximumBackups = 1
		});
	}
	public FamilySymbol LoadFamilySymbol(Document document)
	{
		Family family = familyDocument.LoadFamily(document, new FamilyLoadOptions());
		// First throws when the loaded family has no types.
		FamilySymbol symbol = document.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;
		return symbol;
	}
}
