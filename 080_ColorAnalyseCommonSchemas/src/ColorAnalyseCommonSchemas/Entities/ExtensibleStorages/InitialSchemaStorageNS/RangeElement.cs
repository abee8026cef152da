/*
 * Holds one value range together with its Revit color and analysis type, all set by the
 * constructor and freely changeable afterwards.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS
{
    public class RangeElement : INotifyPropertyChanged
    {
        public RangeElement(double startValue, double endValue, Autodesk.Revit.DB.Color color, Misc.AnalysType analysType)
        {
            AnalysType = analysType;
            StartValueDouble = startValue;
            EndValueDouble = endValue;
            RevitColor = color;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged, filling in the caller's member name when no name is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The bounds are plain doubles, so unlike RangeLimit an open end cannot be expressed.
        /// </summary>
        public double StartValueDouble { get; set; }
        public double EndValueDouble { get; set; }
        public Autodesk.Revit.DB.Color RevitColor { get; set; }
        public Misc.AnalysType AnalysType { get; set; }
    }
}
