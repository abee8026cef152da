// Stand-in for geometry3Sharp (g3): where a ray meets a triangle (Moeller-Trumbore); RayParameter is the distance along the ray.
namespace g3
{
    public class IntrRay3Triangle3
    {
        public Ray3d Ray;
        public Vector3d V0, V1, V2;
        public bool Hit;
        public double RayParameter = double.MaxValue;

        public IntrRay3Triangle3(Ray3d ray, Vector3d v0, Vector3d v1, Vector3d v2)
        {
            Ray = ray;
            V0 = v0;
            V1 = v1;
            V2 = v2;
        }

        public bool Find()
        {
            Vector3d e1 = V1 - V0, e2 = V2 - V0;
            Vector3d p = Ray.Direction.Cross(e2);
            double det = e1.Dot(p);
            if (System.Math.Abs(det) < 1e-12)
                return Hit = false;
            Vector3d s = Ray.Origin - V0;
            double u = s.Dot(p) / det;
            if (u < 0 || u > 1)
                return Hit = false;
            Vector3d q = s.Cross(e1);
            double v = Ray.Direction.Dot(q) / det;
            if (v < 0 || u + v > 1)
                return Hit = false;
            double t = e2.Dot(q) / det;
            if (t < 0)
                return Hit = false;
            RayParameter = t;
            return Hit = true;
        }
    }
}
