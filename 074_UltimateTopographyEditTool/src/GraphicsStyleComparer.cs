/*
 * Treats two geometry objects as equal when the graphics styles they reference in the held
 * document fall in the same graphics style category, for use in hashed collections or LINQ set
 * operations. Equality and hashing both read that category's ElementId, so equal objects hash
 * alike.
 */
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
internal sealed class GraphicsStyleComparer : System.Collections.Generic.IEqualityComparer<Autodesk.Revit.DB.GeometryObject>
{
    private readonly Autodesk.Revit.DB.Document _doc;

    public GraphicsStyleComparer(Autodesk.Revit.DB.Document doc)
    {
        _doc = doc;
    }

    public bool Equals(Autodesk.Revit.DB.GeometryObject x, Autodesk.Revit.DB.GeometryObject y)
    {
        return GetGraphicsStyleCategoryId(x).Equals(GetGraphicsStyleCategoryId(y));
    }

    private Autodesk.Revit.DB.ElementId GetGraphicsStyleCategoryId(Autodesk.Revit.DB.GeometryObject geometryObject)
    {
        // Finds the style element by the object's GraphicsStyleId and returns its category id, so
        // objects with different styles in one category compare equal.
        return (_doc.GetElement(geometryObject.GraphicsStyleId) as
            Autodesk.Revit.DB.GraphicsStyle).GraphicsStyleCategory.Id;
    }

    public int GetHashCode(Autodesk.Revit.DB.GeometryObject obj)
    {
        return (_doc.GetElement(obj.GraphicsStyleId) as
            Autodesk.Revit.DB.GraphicsStyle).GraphicsStyleCategory.Id.IntegerValue;
    }
}
