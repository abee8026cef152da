// Stand-in for geometry3Sharp (g3): a plane curve over a parameter t from 0 to 1.
namespace g3
{
    public interface IParametricCurve2d
    {
        double ArcLength { get; }

        IParametricCurve2d Clone();

        bool HasArcLength { get; }

        bool IsClosed { get; }

        bool IsTransformable { get; }

        double ParamLength { get; }

        void Reverse();

        Vector2d SampleArcLength(double a);

        Vector2d SampleT(double t);

        Vector2d TangentT(double t);

        void Transform(ITransform2 xform);
    }
}
