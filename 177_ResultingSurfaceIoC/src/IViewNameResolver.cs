using Autodesk.Revit.DB;

internal interface IViewNameResolver
{
    /// <summary>
    /// Resolves the name in the context of the given view.
    /// </summary>
    string ResolveViewName(View view, string name);
}
