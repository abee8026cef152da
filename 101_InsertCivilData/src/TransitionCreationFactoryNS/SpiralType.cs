using System.ComponentModel;

namespace InsertCivilData.TransitionCreationFactoryNS
{
    /// <summary>
    /// The Description attributes hold the display names.
    /// </summary>
    public enum SpiralType
    {
        [Description("Clothoid")] Clothoid,
        [Description("CubicParabola")] CubicParabola
    }
}
