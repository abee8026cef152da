/*
 * Wraps a Revit document together with a clOldConnector created for that same document when the
 * wrapper is built.
 */
using Autodesk.Revit.DB;

internal sealed class DocumentConnector
{
	public DocumentConnector(Document document)
	{
		this.document = document;
		this.connector = new clOldConnector(document);
	}

	private Document document;

	private clOldConnector connector;
}
