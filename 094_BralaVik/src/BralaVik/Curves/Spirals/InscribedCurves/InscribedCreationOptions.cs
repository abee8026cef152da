/*
 * Holds curve-building settings: a spiral type, a radius, an incoming and an outgoing spiral
 * length, and flags for creating the spiral in, the spiral out and the arc. All three flags are
 * true by default. CreateReversed returns the same settings for the opposite direction of travel.
 */
using BralaVik.Common;
using g3;
using System;

namespace BralaVik.Curves.Spirals.InscribedCurves
{
    public class InscribedCreationOptions
    {
        private SpiralType _spiralType;
        private double _radius;
        private double _spiralLin;
        private double _spiralLout;
        private bool _createIn = true;
        private bool _createOut = true;
        private bool _createArc = true;

        public SpiralType SpiralType
        {
            get
            {
                return _spiralType;
            }

            set
            {
                _spiralType = value;
            }
        }
        public double Radius
        {
            get
            {
                return this._radius;
            }
            set
            {
                this._radius = value;
            }
        }

        public double SpiralLengthIn
        {
            get
            {
                return this._spiralLin;
            }
            set
            {
                this._spiralLin = value;
            }
        }

        public double SpiralLengthOut
        {
            get
            {
                return this._spiralLout;
            }
            set
            {
                this._spiralLout = value;
            }
        }

        public bool CreateSpiralIn
        {
            get
            {
                return this._createIn;
            }
            set
            {
                this._createIn = value;
            }
        }

        public bool CreateSpiralOut
        {
            get
            {
                return this._createOut;
            }
            set
            {
                this._createOut = value;
            }
        }

        public bool CreateArc
        {
            get
            {
                return this._createArc;
            }
            set
            {
                this._createArc = value;
            }
        }

        public InscribedCreationOptions(SpiralType spiralType, double radius, double spiralLengthIn, double spiralLengthOut)
        {
            SpiralType = spiralType;
            // Only the constructor drops signs; the property setters store values as given,
            // negative ones included.
            Radius = Math.Abs(radius);
            SpiralLengthIn = Math.Abs(spiralLengthIn);
            SpiralLengthOut = Math.Abs(spiralLengthOut);
        }

        public InscribedCreationOptions CreateReversed()
        {
            // The lengths are passed swapped, so the reversed object's in-length is this object's
            // out-length, and the in and out flags swap to match. The spiral type, radius and arc
            // flag carry over unchanged. Example: in 30, out 50 becomes in 50, out 30.
            var result = new InscribedCreationOptions(this.SpiralType, this.Radius, this.SpiralLengthOut, this.SpiralLengthIn)
            {
                CreateArc = this.CreateArc,
                CreateSpiralOut = this.CreateSpiralIn,
                CreateSpiralIn = this.CreateSpiralOut
            };

            return result;
        }
    }
}
