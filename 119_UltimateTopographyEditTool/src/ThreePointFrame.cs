/*
 * Builds a coordinate frame from three indexed points and maps points and curves between world
 * space and that frame. The origin is the first point's full position, while the axes come from
 * the flat positions: X points toward the second point, Z is perpendicular to X and to the
 * direction of the third point, and Y completes the frame. The stored _transform is the inverse of
 * this frame, so TransformPoint and TransformCurve map into frame space, and the ToOriginalSpace
 * methods map back through _inverse. The parameterless constructor and Create give an invalid
 * frame whose transforms are null.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ThreePointFrame : IPointTransformer2
{
    private readonly Transform _transform;
    /// <summary>
    /// Not readonly, because TransformPoint(AxisDirection) recomputes it after changing _transform.
    /// </summary>
    private Transform _inverse;
    private readonly IndexedPoint _keyPoint1;
    private readonly IndexedPoint _keyPoint2;
    private readonly IndexedPoint _keyPoint3;

    private readonly bool _validity;

    public ThreePointFrame()
    {
        this._validity = false;
    }

    public ThreePointFrame( IndexedPoint point1,
        IndexedPoint point2, IndexedPoint point3 )
    {
        _keyPoint1 = point1;
        _keyPoint2 = point2;
        _keyPoint3 = point3;
        _transform = this.CreateTransform();
        this._inverse = this._transform.Inverse;
        _validity = true;
    }

    public IndexedPoint GetOriginPoint()
    {
        return this._keyPoint1 ;
    }

    public IndexedPoint GetXPoint()
    {
        return this._keyPoint2 ;
    }

    public IndexedPoint GetZPoint()
    {
        return this._keyPoint3 ;
    }


    public bool IsValid => this._validity;

    private Transform CreateTransform()
    {
        Transform transform = Transform.Identity;
        transform.Origin = this.GetOriginPoint().GetPosition() ;
        transform.BasisX = (this.GetXPoint().GetFlatPosition() - this.GetOriginPoint().GetFlatPosition()).Normalize();
        var secondDir = (this.GetZPoint().GetFlatPosition() - this.GetOriginPoint().GetFlatPosition()).Normalize();
        // Z comes from X crossed with the third point's direction, so swapping the second and
        // third points flips Z.
        transform.BasisZ = transform.BasisX.CrossProduct( secondDir).Normalize() ;
        transform.BasisY = transform.BasisZ.CrossProduct( transform.BasisX).Normalize() ;
        // The inverse is returned so that OfPoint on the stored transform takes world points into
        // frame coordinates.
        return transform.Inverse ;
    }

    public XYZ TransformPoint( XYZ p )
    {
        return this._transform.OfPoint( p );
    }

    public XYZ ToOriginalSpacePoint( XYZ p )
    {
        return this._inverse.OfPoint( p );
    }

    public Curve TransformCurve(Curve c)
    {
        return c.CreateTransformed(_transform);
    }

    public Curve ToOriginalSpaceCurve(Curve c)
    {
        return c.CreateTransformed(_inverse);
    }

    /// <summary>
    /// Forces the stored transform's Z basis to world up or down. None, or an orientation that
    /// already matches, leaves it unchanged. Otherwise BasisZ is replaced, the origin's Z is
    /// negated and the inverse is recomputed; BasisX and BasisY are left as they were.
    /// </summary>
    public void TransformPoint(AxisDirection direction)
    {
        if (direction.Equals(AxisDirection.None))
        {
            return ;
        }

        // Up when the stored BasisZ is almost world Z, otherwise Down.
        var dir = this._transform.BasisZ.IsAlmostEqualTo( XYZ.BasisZ ) ? AxisDirection.Up : AxisDirection.Down ;
        if (dir.Equals(direction))
        {
            return ;
        }

        switch (direction)
        {
            case AxisDirection.Up:
                this._transform.BasisZ = XYZ.BasisZ;
                this._transform.Origin = new XYZ( this._transform.Origin.X, this._transform.Origin.Y, -this._transform.Origin.Z );
                this._inverse = this._transform.Inverse;
                break;
            case AxisDirection.Down:
                this._transform.BasisZ = XYZ.BasisZ.Negate();
                this._transform.Origin = new XYZ( this._transform.Origin.X, this._transform.Origin.Y, -this._transform.Origin.Z );
                this._inverse = this._transform.Inverse;
                break;
        }
    }

    public IList<int> GetIndices()
    {
        var reflectionDir = (this._transform.BasisZ.IsAlmostEqualTo( XYZ.BasisZ )? AxisDirection.Up : AxisDirection.Down) ;
        // Returns the three point indices followed by the orientation's enum integer, worked out
        // the same way as in TransformPoint(AxisDirection).
        return new List<int>() {GetOriginPoint().GetIndex(), GetXPoint().GetIndex(), GetZPoint().GetIndex(), (int)reflectionDir } ;
    }

    public static ThreePointFrame Create()
    {
        return new ThreePointFrame() ;
    }
}
