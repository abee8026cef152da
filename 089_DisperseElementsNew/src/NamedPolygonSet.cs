/*
 * Pairs a name with a list of g3 polygons. The constructor goes through the setters, and
 * GetPolygons returns the stored list itself, so changes made to that list affect the set.
 */
using System.Collections.Generic;
using g3;

internal sealed class NamedPolygonSet {
    private string name = string.Empty;
    private List<GeneralPolygon2d> polygons = new();

    public NamedPolygonSet( string name, List<GeneralPolygon2d> polygons ) {
        SetName( name );
        SetPolygons( polygons );
    }

    public string GetName() {
        return name;
    }

    public void SetName( string value ) {
        name = value;
    }
    public List<GeneralPolygon2d> GetPolygons() {
        return polygons;
    }
    public void SetPolygons( List<GeneralPolygon2d> value ) {
        polygons = value;
    }
}
