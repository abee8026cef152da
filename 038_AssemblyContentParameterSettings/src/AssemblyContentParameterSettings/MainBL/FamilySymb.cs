namespace AssemblyContentParameterSettings.MainBL
{
    using System.ComponentModel;
    using Autodesk.Revit.DB;

    /// <summary>
    /// Container for FamilySymbol information.
    /// </summary>
    public class FamilySymb : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FamilySymb"/> class.
        /// </summary>
        public FamilySymb()
        {
            // Every text field starts as an empty string and the id starts as InvalidElementId, so
            // the object holds no null before it is filled.
            this.Name = string.Empty;
            this.Id = ElementId.InvalidElementId;
            this.FamilyName = string.Empty;
            this.FamilySymbol = string.Empty;
            this.UniqueId = string.Empty;
        }

        /// <summary>
        /// Use this later to bind our attributes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets family id.
        /// </summary>
        public ElementId Id { get; set; }

        /// <summary>
        /// Gets or sets family name.
        /// </summary>
        public string FamilyName { get; set; }

        /// <summary>
        /// Gets or sets family type.
        /// </summary>
        public string FamilySymbol { get; set; }

        /// <summary>
        /// Gets or sets unique id.
        /// </summary>
        public string UniqueId { get; set; }
    }
}
