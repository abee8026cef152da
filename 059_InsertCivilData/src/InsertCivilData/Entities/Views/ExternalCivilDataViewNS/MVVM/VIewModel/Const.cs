namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    /// <summary>
    /// The names of a Rhino file's unit systems as the import keeps them (the names of Rhino's UnitSystem values, like
    /// the "Meters" and "Feet" beside them).
    /// </summary>
    public static class Const
    {
        public const string _centimeter = "Centimeters";
        public const string _kilometer = "Kilometers";
        public const string _millimeter = "Millimeters";
    }
}
