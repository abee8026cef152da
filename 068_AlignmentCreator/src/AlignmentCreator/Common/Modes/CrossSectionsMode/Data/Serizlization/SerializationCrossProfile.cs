/*
 * Converts a cross profile into plain values: the profile loop as strings, the width, slope and
 * flags, the profile type, the symbol id as a long, and the align-to-edge settings in their own
 * serializable form. A null profile or loop leaves every value at its default, so the width reads
 * 0 there, while a new CrossProfile starts at 1.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.CrossSectionsMode.AlignToEdge.Data;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Extensions;
using AlignmentCreator.Geometry;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace AlignmentCreator.Common.Modes.CrossSectionsMode.Data.Serizlization
{
    public class SerializationCrossProfile
    {
        private double width = 0;
        private double slope = 0;
        private bool isDefaultProfile = true;
        public List<string> ProfilePoints = new List<string>();
        private long symbolId = 0;
        private ProfileType profileType = ProfileType.CrossSlope;
        private bool maintainTransitionShape = false;
        /// <summary>
        /// Default built from an empty settings object, so it carries an offset of 0.
        /// </summary>
        private SerializationAlignToEdgeSettings alignToEdgeSettings = new SerializationAlignToEdgeSettings(new AlignToEdgeSettings());

        public SerializationCrossProfile(CrossProfile crossProfile)
        {
            // The loop is the gate: a profile with no loop is written entirely with defaults,
            // including its type and align-to-edge settings.
            if (crossProfile?.ProfileLoop == null)
                return;

            ProfilePoints = crossProfile.ProfileLoop.ToStringList();
            Width = crossProfile.Width;
            Slope = crossProfile.Slope;
            IsDefaultProfile = crossProfile.IsDefaultProfile;
            // A missing symbol id is written as -1, otherwise the id's numeric Value is stored;
            // the field default of 0 remains only when the constructor returned early.
            SymbolId = crossProfile.SymbolId == null ? -1 : crossProfile.SymbolId.Value;
            ProfileType = crossProfile.ProfileType;
            MaintainTransitionShape = crossProfile.MaintainTransitionShape;
            // Reads through CrossProfile's getter, which substitutes empty settings when its field
            // is null.
            AlignToEdgeSettings = new SerializationAlignToEdgeSettings(crossProfile.AlignToEdgeSettings);
        }

        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        public double Slope
        {
            get { return slope; }
            set { slope = value; }
        }

        public bool IsDefaultProfile
        {
            get { return isDefaultProfile; }
            set { isDefaultProfile = value; }
        }

        public long SymbolId
        {
            get { return symbolId; }
            set { symbolId = value; }
        }

        public ProfileType ProfileType
        {
            get { return profileType; }
            set { profileType = value; }
        }

        public bool MaintainTransitionShape
        {
            get { return maintainTransitionShape; }
            set { maintainTransitionShape = value; }
        }

        public SerializationAlignToEdgeSettings AlignToEdgeSettings
        {
            get { return alignToEdgeSettings; }
            set { alignToEdgeSettings = value; }
        }
    }
}
