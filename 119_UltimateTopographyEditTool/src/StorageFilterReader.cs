/*
 * Builds an extensible storage filter that matches Revit elements carrying an entity of one
 * schema, whose GUID comes from a resolved string. It also nests a record that flattens a crease
 * line into two endpoints and an id.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class StorageFilterReader : IElementDataWriter
{
    private readonly ExtensibleStorageFilter _extensibleStorageFilter;
    /// <summary>
    /// Field initializers run before the constructor body, so _guid is already set when the filter
    /// is built. A resolved string that is not in GUID format makes construction throw.
    /// </summary>
    private readonly Guid _guid = new Guid(StringResolver.Lookup2(-1193610033));

    public StorageFilterReader()
    {
        _extensibleStorageFilter = new ExtensibleStorageFilter(_guid);
    }


    /// <summary>
    /// The parameterless constructor leaves every coordinate and the id at zero, while the other
    /// constructor copies them from a crease line.
    /// </summary>
    private sealed class CurvePointRecord
    {
        private double firstPointX;
        private double firstPointY;
        private double firstPointZ;
        private double secondPointX;
        private double secondPointY;
        private double secondPointZ;
        private int _Id;

        public CurvePointRecord() { }

        public CurvePointRecord(CreaseLine creaseLine)
        {
            // Endpoint 0 is the start and endpoint 1 the end, so First and Second keep the line's
            // direction.
            var firstPoint = creaseLine.GetSourceLine().GetEndPoint(0);
            FirstPointX = firstPoint.X;
            FirstPointY = firstPoint.Y;
            FirstPointZ = firstPoint.Z;

            var secondPoint = creaseLine.GetSourceLine().GetEndPoint(1);
            SecondPointX = secondPoint.X;
            SecondPointY = secondPoint.Y;
            SecondPointZ = secondPoint.Z;

            Id = creaseLine.Id.Value;
        }

        public double FirstPointX { get => firstPointX; set => firstPointX = value; }
        public double FirstPointY { get => firstPointY; set => firstPointY = value; }
        public double FirstPointZ { get => firstPointZ; set => firstPointZ = value; }
        public double SecondPointX { get => secondPointX; set => secondPointX = value; }
        public double SecondPointY { get => secondPointY; set => secondPointY = value; }
        public double SecondPointZ { get => secondPointZ; set => secondPointZ = value; }
        public int Id { get => _Id; set => _Id = value; }
    }
}
