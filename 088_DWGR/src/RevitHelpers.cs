using System;
using Autodesk.Revit.DB;

internal static class RevitHelpers
{
    public static bool isEnabled = false;
    public static string defaultName = string.Empty;

    // Función para crear un punto XYZ con coordenadas específicas
    public static XYZ WithZ(XYZ PT1, double PT2)
    {
        return new XYZ(PT1.X, PT1.Y, PT2);
    }

    // Función para obtener o crear un estilo de gráficos con color, peso y patrón de línea específicos
    public static GraphicsStyle GetOrCreateSubcategoryStyle(Document doc, Color DXFColor, string LayerName, ElementId DXFPatternID)
    {
        // Obtiene la categoría de líneas del documento
        Categories Cats = doc.Settings.Categories;
        Category SubCathsLin = Cats.get_Item(BuiltInCategory.OST_Lines);

        // Busca una subcategoría existente con el mismo nombre
        foreach (Category Cat in SubCathsLin.SubCategories)
        {
            if (string.Equals(Cat.Name, LayerName.Replace(".consensys", string.Empty).Replace(".dwg", string.Empty), StringComparison.CurrentCultureIgnoreCase))
            {
                // An existing subcategory is returned as is; the color and pattern passed in are
                // not applied to it.
                return Cat.GetGraphicsStyle(GraphicsStyleType.Projection);
            }
        }

        // Crea una nueva subcategoría si no se encuentra una existente
        Category NewCat = Cats.NewSubcategory(SubCathsLin, LayerName.Replace(".consensys", string.Empty).Replace(".dwg", string.Empty));

        // Configura el peso de la línea, color y patrón de línea
        NewCat.SetLineWeight(5, GraphicsStyleType.Projection);
        NewCat.LineColor = DXFColor;
        NewCat.SetLinePatternId(DXFPatternID, GraphicsStyleType.Projection);

        return NewCat.GetGraphicsStyle(GraphicsStyleType.Projection);
    }

    public static XYZ TransformPoint(XYZ point, Transform transform, double scale)
    {
        var x = point.X;
        var y = point.Y;
        var z = point.Z;

        var basisX = transform.BasisX;
        var basisY = transform.BasisY;
        var basisZ = transform.BasisZ;
        var origin = transform.Origin;

        // Scale is applied after translation, so the origin offset is scaled too; X and Y are
        // scaled but Z is not. With identity basis, origin (10,0,0), scale 2, point (1,0,0)
        // becomes (22,0,0).
        var newX = (x * basisX.X + y * basisY.X + z * basisZ.X + origin.X) * scale;
        var newY = (x * basisX.Y + y * basisY.Y + z * basisZ.Y + origin.Y) * scale;
        var newZ = x * basisX.Z + y * basisY.Z + z * basisZ.Z + origin.Z;

        return new XYZ(newX, newY, newZ);
    }
}
