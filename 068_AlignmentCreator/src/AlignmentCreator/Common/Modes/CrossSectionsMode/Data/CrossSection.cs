using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;

namespace AlignmentCreator.Common.Modes.CrossSectionsMode.Data
{
    /// <summary>
    /// Contains cross section data.
    /// </summary>
    public class CrossSection
    {
        /// <summary>
        /// Gives the position of the section along the alignment as a normalised parameter.
        /// </summary>
        private double normalizedParameter = 0;
        private CrossProfile profile;
        private DirectShape element;

        public CrossSection(double normalizedParameter, CrossProfile crossProfile)
        {
            this.NormalizedParameter = normalizedParameter;
            this.Profile = crossProfile;
        }

        public double NormalizedParameter
        {
            get { return normalizedParameter; }
            set { normalizedParameter = value; }
        }

        public CrossProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>
        /// The DirectShape that shows this section in the model; it may be null or may have been
        /// deleted, so callers check IsValidObject first.
        /// </summary>
        public DirectShape Element
        {
            get { return element; }
            set { element = value; }
        }

        /// <summary>
        /// A section takes part in the terrain when it has a profile: a family profile and the
        /// default slope and break-point profiles all build a solid.
        /// </summary>
        public bool IsEnabled => Profile != null;

        /// <summary>
        /// Whether the section is kept when the alignment is saved; a section is active until it is
        /// turned off.
        /// </summary>
        public bool IsCrossSectionActive { get; set; } = true;
    }
}
