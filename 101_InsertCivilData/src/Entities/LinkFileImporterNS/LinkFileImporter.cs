/*
 * Chooses a file factory by the path's extension and delegates the import to it. Any extension
 * other than ".xml" yields null.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.LinkFileImporterNS.LinkFileFactory;
using System.IO;

namespace InsertCivilData.Entities.LinkFileImporterNS;

internal class LinkFileImporter : ILinkFileImporter
{
	public MainViewItemNS.LinkFile Import(Document doc, string path)
	{
		ILinkFileFactory linkFileFactory = GetLinkFileFactory(path);
		return linkFileFactory?.Import(doc, path);
	}

	private ILinkFileFactory GetLinkFileFactory(string path)
	{
		// Path.GetExtension keeps the leading dot, and the comparison is case-sensitive.
		if (GetFileExtension(path) == ".xml")
		{
			return new XmlLinkFileFactory();
		}
		return null;
	}

	private string GetFileExtension(string path)
	{
		return Path.GetExtension(path);
	}
}
