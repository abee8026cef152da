/*
 * Point with settable X, Y and Z coordinates for the triangulation types.
 */
namespace AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;

public interface IPoint
{
    double X { get; set; }

    double Y { get; set; }

    double Z { get; set; }
}
