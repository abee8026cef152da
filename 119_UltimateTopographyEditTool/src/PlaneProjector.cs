using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PlaneProjector : IPlaneCutter
{
	private Plane plane;

	private Transform transform;

	public PlaneProjector()
	{
	}

	public void SetPlane(XYZ normal, XYZ origin)
	{
		plane = Plane.CreateByNormalAndOrigin(normal, origin);
		transform = CreateTransform(plane);
	}

	/// <summary>
	/// The origin and the point one direction step from it are mapped into plane coordinates, where
	/// the plane is Z = 0. A Z gap under 1e-5 counts as parallel and gives null. Otherwise the
	/// parameter is interpolated linearly to Z = 0: for Z values -2 and 2 it is 0.5.
	/// </summary>
	public XYZ IntersectLine(XYZ origin, XYZ direction)
	{
		List<XYZ> list = (from point in new XYZ[] { origin, origin + direction }
			select transform.Inverse.OfPoint(point)).ToList();
		if (System.Math.Abs(list[1].Z - list[0].Z) < 0.00001)
		{
			return null;
		}
		double parameter = (0.0 - list[0].Z) / (list[1].Z - list[0].Z);
		return origin + direction * parameter;
	}

	public void CutWithPlane(Plane cuttingPlane)
	{
		plane = cuttingPlane;
		transform = CreateTransform(cuttingPlane);
	}

	/// <summary>
	/// Local frame: plane origin, with its X and Y vectors, and the normal as Z.
	/// </summary>
	private Transform CreateTransform(Plane sourcePlane)
	{
		Transform identity = Transform.Identity;
		identity.Origin = sourcePlane.Origin;
		identity.BasisX = sourcePlane.XVec;
		identity.BasisY = sourcePlane.YVec;
		identity.BasisZ = sourcePlane.Normal;
		return identity;
	}
}
