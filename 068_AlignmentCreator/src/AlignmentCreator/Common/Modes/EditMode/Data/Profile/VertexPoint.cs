using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlignmentCreator.Common.Modes.EditMode.Data.Profile
{
    /// <summary>
    /// Represents a vertex point in the alignment profile.
    /// Inherits from HighlightElement and implements IAlignmentElement.
    /// </summary>
    public class VertexPoint : HighlightElement, IAlignmentElement
    {


        /// <summary>
        /// Unique identifier for the vertex point.
        /// </summary>
        public System.Guid Guid { get; set; }
        /// <summary>
        /// The explicit interface members expose this vertex to code that handles mixed alignment
        /// elements, and always report it as a Vertex.
        /// </summary>
        Guid IAlignmentElement.GetGuid()
        {
            return Guid;
        }
        XYZ IAlignmentElement.GetPosition()
        {
            return Position;
        }
        AlignmentElementType IAlignmentElement.GetType()
        {
            return AlignmentElementType.Vertex;
        }
        DirectShape IAlignmentElement.GetElement()
        {
            return Element;
        }
        bool IAlignmentElement.IsHighlighted()
        {
            return IsHighlighted;
        }


        /// <summary>
        /// The Revit DirectShape element associated with this vertex point.
        /// </summary>
        public DirectShape Element
        {
            get { return _element; }
            set { _element = value; }
        }


        /// <summary>
        /// Reference to the multi-JSON curve that contains this vertex point.
        /// </summary>
        public MultiJSONCurve MultiJSONCurve
        {
            get; set;
        }


        /// <summary>
        /// The underlying curve (arc or vertical curve) at this vertex.
        /// </summary>
        public Curve AssociatedCurve
        {
            get; set;
        }


        /// <summary>
        /// The 3D position (coordinates) of the vertex point in project space.
        /// </summary>
        public XYZ Position
        {
            get; set;
        }


        /// <summary>
        /// List of base vertex points associated with this vertex point.
        /// </summary>
        public List<VertexPoint> BaseVertexPoints
        {
            get; set;
        } = new List<VertexPoint>();


        /// <summary>
        /// Indicates whether this vertex point is a base vertex (true) or a user-created vertex (false).
        /// Default is <c>true</c>.
        /// </summary>
        public bool IsBaseVertex
        {
            get; set;
        } = true;


        /// <summary>
        /// The horizontal station value at this vertex point.
        /// </summary>
        public double Station
        {
            get; set;
        } = 0;


        /// <summary>
        /// Normalized parameter indicating the position along the curve.
        /// </summary>
        public double NormalizedParameter
        {
            get; set;
        } = 0;


        /// <summary>
        /// Geometric creation options of the vertex: curve type and transition creation options.
        /// </summary>
        public CurveParameters CurveParameters
        {
            // Lazily creates the parameters, so this getter never returns null even after the
            // property has been set to null.
            get
            {
                if (_curveParameters == null)
                {
                    _curveParameters = new CurveParameters();
                }
                return _curveParameters;
            }
            set { _curveParameters = value; }
        }


        /// <summary>
        /// Initializes a new instance of the VertexPoint class.
        /// </summary>
        /// <param name="position">The 3D position of the vertex point.</param>
        /// <param name="multiJSONCurve">The associated multi-JSON curve containing this vertex.</param>
        public VertexPoint(XYZ position, MultiJSONCurve multiJSONCurve = null)
        {
            Guid = System.Guid.NewGuid();
            Position = position;
            MultiJSONCurve = multiJSONCurve;
            CurveParameters = new CurveParameters();
            // Curve parameters are only derived when curve data is supplied; otherwise the
            // defaults created on the line above remain.
            if (multiJSONCurve != null)
            {
                SetCurveParameters();
            }
        }


        /// <summary>
        /// Sets the 3D position of the vertex point.
        /// </summary>
        /// <param name="position">The new position to set.</param>
        public void SetPosition(XYZ position)
        {
            Position = position;
        }


        /// <summary>
        /// Updates only the X and Y coordinates of the vertex point while keeping the Z coordinate unchanged.
        /// </summary>
        /// <param name="X">The new X coordinate.</param>
        /// <param name="Y">The new Y coordinate.</param>
        public void SetPositionXY(double X, double Y)
        {
            // Builds a new XYZ rather than changing the old one, so other holders of the previous
            // Position keep its value.
            Position = new XYZ(X, Y, Position.Z);
        }


        /// <summary>
        /// Updates only the Z coordinate (elevation) of the vertex point while keeping X and Y unchanged.
        /// </summary>
        /// <param name="Z">The new Z coordinate (elevation).</param>
        public void SetElevation(double Z)
        {
            Position = new XYZ(Position.X, Position.Y, Z);
        }


        /// <summary>
        /// Sets the curve parameters (radius or transition lengths and curve type) based on the associated 
        /// JSON curve data for circle or vertical geometry.
        /// </summary>
        public void SetCurveParameters()
        {
            // Only the first JSON curve decides the type; a MultiJSONCurve that is null or has an
            // empty curve list throws here, and a first curve that is neither circle nor vertical
            // curve leaves the parameters unchanged.
            if (MultiJSONCurve.JSONCurves.FirstOrDefault() is JSONCircle jsonCircle)
            {
                try
                {
                    AssociatedCurve = jsonCircle.GetCurve();
                }
                catch
                {
                }
                // If GetCurve threw above, AssociatedCurve keeps its earlier value, so the cast or
                // the Radius read can fail here; a non-Arc curve makes the cast throw
                // InvalidCastException.
                this.CurveParameters.TransitionCreationOptions = TriangleMeshCache
                    .WithRadius(CurveParameters.TransitionCreationOptions, ((Arc)this.AssociatedCurve).Radius);
                this.CurveParameters.CurveType = AssociatedSpiralType.Arc;
            }

            else if (MultiJSONCurve.JSONCurves.FirstOrDefault() is JSONVerticalCurve verticalCurve)
            {
                try
                {
                    AssociatedCurve = verticalCurve.GetCurve();
                }
                catch
                {
                }
                // Vertical curves are stored as Clothoid, and their entry and exit transition
                // lengths come from station distances rather than from a radius.
                this.CurveParameters.CurveType = AssociatedSpiralType.Clothoid;
                double pviStn = verticalCurve.startPoint.x.GetValueOrDefault();
                double pviEnd = verticalCurve.endPoint.x.GetValueOrDefault();
                double pviElevation = verticalCurve.pvi.x.GetValueOrDefault();
                // Entry length is the station distance from curve start to PVI, rounded to 6
                // places; for a start at 100 and a PVI at 130 it is 30. Missing x values count as
                // 0.
                CurveParameters.TransitionCreationOptions = TriangleMeshCache.SetEntryTransitionLength(CurveParameters.TransitionCreationOptions, Math.Round(Math.Abs(pviElevation - pviStn), 6));
                // Exit length is the station distance from PVI to curve end; for a PVI at 130 and
                // an end at 170 it is 40. Abs keeps both lengths non-negative if the stations run
                // backwards.
                CurveParameters.TransitionCreationOptions = TriangleMeshCache.SetExitTransitionLength(CurveParameters.TransitionCreationOptions, Math.Round(Math.Abs(pviEnd - pviElevation), 6));
            }

        }


        private DirectShape _element;
        private CurveParameters _curveParameters;
    }
}
