// Stand-in for the host (Revit API): ids of the host's data specs (only those the callers name).
namespace Autodesk.Revit.DB
{
    public static class SpecTypeId
    {
        public static ForgeTypeId AirFlow { get; } = new ForgeTypeId("autodesk.spec.aec:airFlow-2.0.0");
        public static ForgeTypeId Angle { get; } = new ForgeTypeId("autodesk.spec.aec:angle-2.0.0");
        public static ForgeTypeId Area { get; } = new ForgeTypeId("autodesk.spec.aec:area-2.0.0");
        public static ForgeTypeId Currency { get; } = new ForgeTypeId("autodesk.spec.aec:currency-2.0.0");
        public static ForgeTypeId Custom { get; } = new ForgeTypeId("autodesk.spec:custom-1.0.0");
        public static ForgeTypeId DuctSize { get; } = new ForgeTypeId("autodesk.spec.aec:ductSize-2.0.0");
        public static ForgeTypeId ElectricalPotential { get; } = new ForgeTypeId("autodesk.spec.aec:electricalPotential-2.0.0");
        public static ForgeTypeId ElectricalPower { get; } = new ForgeTypeId("autodesk.spec.aec:electricalPower-2.0.0");
        public static ForgeTypeId Flow { get; } = new ForgeTypeId("autodesk.spec.aec:flow-2.0.0");
        public static ForgeTypeId HvacEnergy { get; } = new ForgeTypeId("autodesk.spec.aec:hvacEnergy-2.0.0");
        public static ForgeTypeId HvacFriction { get; } = new ForgeTypeId("autodesk.spec.aec:hvacFriction-2.0.0");
        public static ForgeTypeId HvacPower { get; } = new ForgeTypeId("autodesk.spec.aec:hvacPower-2.0.0");
        public static ForgeTypeId HvacPressure { get; } = new ForgeTypeId("autodesk.spec.aec:hvacPressure-2.0.0");
        public static ForgeTypeId HvacTemperature { get; } = new ForgeTypeId("autodesk.spec.aec:hvacTemperature-2.0.0");
        public static ForgeTypeId HvacVelocity { get; } = new ForgeTypeId("autodesk.spec.aec:hvacVelocity-2.0.0");
        public static ForgeTypeId Length { get; } = new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
        public static ForgeTypeId MassDensity { get; } = new ForgeTypeId("autodesk.spec.aec:massDensity-2.0.0");
        public static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec.aec:number-2.0.0");
        public static ForgeTypeId PipingDensity { get; } = new ForgeTypeId("autodesk.spec.aec:pipingDensity-2.0.0");
        public static ForgeTypeId PipingPressure { get; } = new ForgeTypeId("autodesk.spec.aec:pipingPressure-2.0.0");
        public static ForgeTypeId PipingTemperature { get; } = new ForgeTypeId("autodesk.spec.aec:pipingTemperature-2.0.0");
        public static ForgeTypeId PipingVelocity { get; } = new ForgeTypeId("autodesk.spec.aec:pipingVelocity-2.0.0");
        public static ForgeTypeId PipingViscosity { get; } = new ForgeTypeId("autodesk.spec.aec:pipingViscosity-2.0.0");
        public static ForgeTypeId Slope { get; } = new ForgeTypeId("autodesk.spec.aec:slope-2.0.0");
        public static ForgeTypeId Stress { get; } = new ForgeTypeId("autodesk.spec.aec:stress-2.0.0");
        public static ForgeTypeId Volume { get; } = new ForgeTypeId("autodesk.spec.aec:volume-2.0.0");
        public static ForgeTypeId Weight { get; } = new ForgeTypeId("autodesk.spec.aec:weight-2.0.0");
        public static class Boolean
        {
            public static ForgeTypeId YesNo { get; } = new ForgeTypeId("autodesk.spec:spec.bool-1.0.0");
        }
        public static class Int
        {
            public static ForgeTypeId Integer { get; } = new ForgeTypeId("autodesk.spec:spec.int64-2.0.0");
        }
        public static class Reference
        {
            public static ForgeTypeId Image { get; } = new ForgeTypeId("autodesk.spec.reference:image-1.0.0");
            public static ForgeTypeId Material { get; } = new ForgeTypeId("autodesk.spec.aec:material-1.0.0");
        }
        public static class String
        {
            public static ForgeTypeId MultilineText { get; } = new ForgeTypeId("autodesk.spec:spec.string.multiline-2.0.0");
            public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:spec.string-2.0.0");
        }
    }
}
