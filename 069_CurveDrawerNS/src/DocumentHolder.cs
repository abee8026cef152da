/*
 * Document base that keeps a Revit document in a mutable private field.
 */
using Autodesk.Revit.DB;

internal sealed class DocumentHolder : DocumentBase
{
	private Document document;

	public DocumentHolder()
	{
	}
}
