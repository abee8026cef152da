using Autodesk.Revit.DB;

internal interface IOeTransformer
{
    /// <summary>
    /// Takes one wrapper and returns a wrapper.
    /// </summary>
    ITopoElementWrapper TransformElement(ITopoElementWrapper p0);
}
