/*
 * Holds one range of a color analysis: its start and end values, the Revit color shown for it and
 * its analysis type. It exposes PropertyChanged for WPF bindings. Every property reads and writes
 * its backing field directly.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Misc;

using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS
{


    /// <summary>
    /// Хранит необходимые элементы и габариты Диапазона (Ренджа).
    /// </summary>
    public class RangeElement : INotifyPropertyChanged
    {
        /// <summary>
        /// Values are stored as given; nothing here requires startValue to be below endValue or
        /// color to be non-null.
        /// </summary>
        public RangeElement(double startValue, double endValue, Color color, AnalysType analysType)
        {
            AnalysType = analysType;
            StartValueDouble = startValue;
            EndValueDouble = endValue;
            RevitColor = color;
        }
        /// <summary>
        /// Запускает событие обновления свойств.
        /// </summary>
        /// <param name="propertyName">Название свойства.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers, the null-conditional call does nothing. CallerMemberName fills
            // in the calling member's name when no name is passed. Being protected virtual, the
            // method lets a subclass raise or extend notification.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Собираемое событие.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private double startValue;
        private double endValue;
        private Color color;
        private AnalysType analysType;
        /// <summary>
        /// Начать диапазон. Задействован в диалогах.
        /// </summary>
        public double StartValueDouble
        {
            get => startValue;
            set => startValue = value;
        }
        /// <summary>
        /// Заканчивает диапазон. Задействован в диалогах.
        /// </summary>
        public double EndValueDouble
        {
            get => endValue;
            set => endValue = value;
        }

        public Color RevitColor
        {
            get => color;
            set => color = value;
        }
        public AnalysType AnalysType
        {
            get => analysType;
            set => analysType = value;
        }
    }
}
