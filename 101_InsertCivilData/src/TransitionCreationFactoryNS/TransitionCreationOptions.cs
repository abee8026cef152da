/*
 * Settings for one transition: the spiral type, the arc radius and the two spiral lengths are
 * fixed at construction, and three flags, all true by default, choose which of the spiral in, the
 * arc and the spiral out to build.
 */
namespace InsertCivilData.TransitionCreationFactoryNS
{
    public class TransitionCreationOptions
    {
        public TransitionCreationOptions(SpiralType spiralType, double radius, double spiralLengthIn,
            double spiralLengthOut)
        {
            SpiralType = spiralType;
            Radius = radius;
            SpiralLengthIn = spiralLengthIn;
            SpiralLengthOut = spiralLengthOut;
        }

        public SpiralType SpiralType { get; }
        public double Radius { get; }
        public double SpiralLengthIn { get; }
        public double SpiralLengthOut { get; }
        /// <summary>
        /// These flags are settable after construction, so callers switch pieces off with an object
        /// initializer, as in CreateArc = false.
        /// </summary>
        public bool CreateSpiralIn { get; set; } = true;
        public bool CreateSpiralOut { get; set; } = true;
        public bool CreateArc { get; set; } = true;

        /// <summary>
        /// Swaps the in and out sides and keeps type, radius and arc flag; for example in 10, out
        /// 20, CreateSpiralIn false becomes in 20, out 10, CreateSpiralOut false.
        /// </summary>
        public TransitionCreationOptions CreateReversed()
        {
            return new TransitionCreationOptions(SpiralType, Radius, SpiralLengthOut, SpiralLengthIn)
                {CreateArc = CreateArc, CreateSpiralOut = CreateSpiralIn, CreateSpiralIn = CreateSpiralOut};
        }
    }
}
