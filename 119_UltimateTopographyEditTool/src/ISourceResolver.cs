/// <summary>
/// Resolves the source behind a reference.
/// </summary>
internal interface ISourceResolver
{
    ReferenceResolver2 ResolveSource(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Reference reference);
}
