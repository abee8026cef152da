// Stand-in for the RTree library: an axis-aligned 3D box.
namespace RTree
{
	public class Rectangle
	{
		private readonly float[] max;
		private readonly float[] min;

		// The argument order is minX, minY, maxX, maxY, minZ, maxZ.
		public Rectangle(float x1, float y1, float x2, float y2, float z1, float z2)
		{
			min = new[] { System.Math.Min(x1, x2), System.Math.Min(y1, y2), System.Math.Min(z1, z2) };
			max = new[] { System.Math.Max(x1, x2), System.Math.Max(y1, y2), System.Math.Max(z1, z2) };
		}

		public bool Intersects(Rectangle other)
		{
			for (int i = 0; i < 3; i++)
				if (max[i] < other.min[i] || min[i] > other.max[i])
					return false;
			return true;
		}
	}
}
