// Stand-in for the host (Revit API): a named placement of the model in shared coordinates; a point set with its position fixes where every other point stands.
using System;

namespace Autodesk.Revit.DB
{
    public class ProjectLocation : Element
    {
        private XYZ _point = XYZ.Zero;
        private ProjectPosition _position = new ProjectPosition(0, 0, 0, 0);

        /// <summary>The position of a model point: the set point's position, plus the offset turned by the angle to true north.</summary>
        public ProjectPosition GetProjectPosition(XYZ point)
        {
            XYZ offset = point - _point;
            double cos = Math.Cos(_position.Angle), sin = Math.Sin(_position.Angle);
            return new ProjectPosition(
                _position.EastWest + offset.X * cos - offset.Y * sin,
                _position.NorthSouth + offset.X * sin + offset.Y * cos,
                _position.Elevation + offset.Z,
                _position.Angle);
        }

        /// <summary>The transform from the model to the shared coordinates of this location: turned by the angle to true north about the set point, then moved by its offsets.</summary>
        public Transform GetTotalTransform()
        {
            ProjectPosition position = GetProjectPosition(XYZ.Zero);
            Transform rotation = Transform.CreateRotation(XYZ.BasisZ, position.Angle);
            return Transform.CreateTranslation(new XYZ(position.EastWest, position.NorthSouth, position.Elevation)) * rotation;
        }

        public SiteLocation GetSiteLocation() => Document?.SiteLocation;

        public void SetProjectPosition(XYZ point, ProjectPosition position)
        {
            if (Document != null && !Document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has no open transaction.");
            _point = point;
            _position = new ProjectPosition(position.EastWest, position.NorthSouth, position.Elevation, position.Angle);
        }
    }
}
