// HelixToolkit.Wpf.SharpDX stand-in: conversions between the renderer's vectors and WPF's, and the transforms built from them.
using System.Windows.Media.Media3D;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public static class VectorExtensions
    {
        public static Transform3D AppendTransform(this Transform3D transform, Transform3D next)
        {
            var group = new Transform3DGroup();
            if (transform != null) group.Children.Add(transform);
            group.Children.Add(next);
            return group;
        }

        /// <summary>
        /// The centre of the element's bounds, moved by its transform.
        /// </summary>
        public static Vector3 Center(this Element3D element)
        {
            var bounds = element.BoundsWithTransform;
            return (bounds.Minimum + bounds.Maximum) / 2;
        }

        public static Point3D ToPoint3D(this Vector3 vector)
        {
            return new Point3D(vector.X, vector.Y, vector.Z);
        }

        public static Vector3 ToVector3(this Point3D point)
        {
            return new Vector3((float)point.X, (float)point.Y, (float)point.Z);
        }

        public static Vector3 ToVector3(this Vector3D vector)
        {
            return new Vector3((float)vector.X, (float)vector.Y, (float)vector.Z);
        }

        public static Vector3D ToVector3D(this Vector3 vector)
        {
            return new Vector3D(vector.X, vector.Y, vector.Z);
        }

        /// <summary>
        /// The translation by the vector.
        /// </summary>
        public static Matrix3D Translate3D(this Vector3D vector)
        {
            var matrix = Matrix3D.Identity;
            matrix.Translate(vector);
            return matrix;
        }
    }
}
