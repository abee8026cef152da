/*
 * Produces random test geometry from one Random instance: integer-valued points, flat XY points,
 * fractions, unit vectors in the XY plane and lists of triangles. Seeding the generator makes the
 * whole sequence repeatable.
 */
using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using System.Linq;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class RandomPointFactory
{
    private readonly Random random;

    public RandomPointFactory()
    {
        this.random = new Random();
    }

    /// <summary>
    /// The same seed gives the same sequence of points and triangles on every run.
    /// </summary>
    public RandomPointFactory(int seed)
    {
        this.random = new Random(seed);
    }

    public XYZ RandomXyz()
    {
        // The upper bound of Next is exclusive, so each coordinate is a whole number from -100 to
        // 99.
        return new XYZ(this.random.Next(-100, 100), this.random.Next(-100, 100), this.random.Next(-100, 100));
    }

    public XYZ RandomXyFlat()
    {
        return new XYZ(this.random.Next(-100, 100), this.random.Next(-100, 100), 0d);
    }

    public double NextFraction()
    {
        return this.random.NextDouble();
    }

    /// <summary>
    /// Builds the requested number of triangles, each from three independent random 3D points. A
    /// length of 0 gives an empty list.
    /// </summary>
    public IList<ITriangle> RandomTriangles(int length)
    {
        return Enumerable.Range(0, length)
                         .Select(i => this.GetTriangle(i))
                         .ToList();
    }

    private ITriangle GetTriangle(int i)
    {
        return new SurfaceTriangle(Enumerable.Range(0, 3)
                                             .Select(j => this.GetEnvPoint(j))
                                             .ToList());
    }

    public EnvPoint RandomUnitEnvPoint()
    {
        // Z is 0, so the normalized result lies in the XY plane.
        var xyz = new EnvPoint(this.random.Next(-100, 100), this.random.Next(-100, 100), 0d);
        return xyz.Normalize();
    }

    private EnvPoint GetEnvPoint(int _)
    {
        return this.RandomXyz().ToEnvPoint();
    }
}
