/*
 * Stores a curve type and its transition options (radius and spiral in and out lengths) as a value
 * that can be compared. Equality and the hash both use the three lengths rounded to 9 decimals, so
 * values that differ only beyond that count as the same.
 */
using System;
using AlignmentCreator.Common.Data.Enums;
using InsertCivilData.TransitionCreationFactoryNS;

namespace AlignmentCreator.Common.Modes.Core
{
    public class CurveParameters
    {
        private TransitionCreationOptions _transitionCreationOptions;

        public CurveParameters()
        {
        }

        public AssociatedSpiralType CurveType { get; set; } = AssociatedSpiralType.Arc;

        public TransitionCreationOptions TransitionCreationOptions
        {
            get
            {
                // Created on first read with the default spiral type and zero radius and lengths.
                // If the options are set to null, they are recreated on the next read, so Equals
                // and GetHashCode always have options to read.
                if (_transitionCreationOptions == null)
                    _transitionCreationOptions = new TransitionCreationOptions(default(SpiralType), 0d, 0d, 0d);

                return _transitionCreationOptions;
            }
            set
            {
                _transitionCreationOptions = value;
            }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is CurveParameters newObj))
                return false;

            // Example: radii 100.0000000001 and 100.0 both round to 100.0 and compare equal.
            return CurveType == newObj.CurveType &&
                   Math.Round(TransitionCreationOptions.Radius, 9).Equals(Math.Round(newObj.TransitionCreationOptions.Radius, 9)) &&
                   Math.Round(TransitionCreationOptions.SpiralLengthIn, 9).Equals(Math.Round(newObj.TransitionCreationOptions.SpiralLengthIn, 9)) &&
                   Math.Round(TransitionCreationOptions.SpiralLengthOut, 9).Equals(Math.Round(newObj.TransitionCreationOptions.SpiralLengthOut, 9));
        }

        /// <summary>
        /// Combines the fields by repeated multiply (23) and add, starting from 17. Field order
        /// changes the result.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + CurveType.GetHashCode();
            // Hashes are taken from the values rounded to 9 decimals, matching the comparison
            // in Equals.
            hash = hash * 23 + Math.Round(TransitionCreationOptions.Radius, 9).GetHashCode();
            hash = hash * 23 + Math.Round(TransitionCreationOptions.SpiralLengthIn, 9).GetHashCode();
            hash = hash * 23 + Math.Round(TransitionCreationOptions.SpiralLengthOut, 9).GetHashCode();
            return hash;
        }
    }
}
