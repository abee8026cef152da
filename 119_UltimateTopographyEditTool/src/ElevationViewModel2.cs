using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Converters;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
///     Модель представления для модуля добавления новой поверхности
/// </summary>
internal sealed class ElevationViewModel2 : INotifyPropertyChanged
{
      /// <summary>
      /// Snap targets for Density: a value within 0.001 of one of these is replaced by that exact
      /// option.
      /// </summary>
      private readonly IList<double> _densityOptions = new List<double> {0, 0.5, 1.0};
      private PropertyChangedEventHandler _propertyChanged;
      private Document _document;
      private double _density;
      private string _addElevation;
      private SolidColorBrush _textBoxBrush;
      private FaceScope _addFaceMode;

      /// <summary>
      ///     Модель представления для модуля добавления новой поверхности
      /// </summary>
      public ElevationViewModel2(Document document, FaceElevationOptions options)
      {
            // Order matters: AddElevation's setter sets TextBoxBrush, and Density's setter calls
            // Redraw, so both run their side effects during construction.
            Document = document;
            AddElevation = ServiceContainer.GetUnitsManager().DoubleToStringByProjectUnits
                  (options.AddElevation, InternalUnitType.Length);
            // Density starts at 0.5 regardless of options; only the elevation and mode are taken
            // from the saved options.
            Density = 0.5;
            AddFaceMode = options.Mode;
      }

      /// <summary>
      /// Событие изменения свойств для механизма MVVM
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged
      {
            // Lock-free subscribe: retries Delegate.Combine until no other thread replaced the
            // handler list between the read and the swap.
            add
            {
                  PropertyChangedEventHandler signalName;
                  PropertyChangedEventHandler previous;
                  do
                  {
                        previous = _propertyChanged;
                        signalName = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                  } while (Interlocked.CompareExchange(ref _propertyChanged, signalName, previous) != previous);
            }
            // Same compare-and-swap loop as add, using Delegate.Remove; removing a handler that is
            // not subscribed leaves the list unchanged.
            remove
            {
                  PropertyChangedEventHandler signalName;
                  PropertyChangedEventHandler previous;
                  do
                  {
                        previous = _propertyChanged;
                        signalName = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                  } while (Interlocked.CompareExchange(ref _propertyChanged, signalName, previous) != previous);
            }
      }

      /// <summary>
      ///     Информирует, что значение свойства изменилось
      /// </summary>
      [NotifyPropertyChangedInvocator]
      protected void OnPropertyChanged(string propertyName)
      {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      #region Свойства

      /// <summary>
      /// Комманда для редактирования высоты композиции
      /// </summary>
      public RelayCommand HeightOffsetCommand => new RelayCommand(AddHeightOffset, null);

      public Document Document
      {
            get => _document;
            set
            {
                  _document = value;
                  OnPropertyChanged(nameof(Document)); // MVVM
            }
      }
      public double Density
      {
            get => _density;
            set
            {
                  // Values within 0.001 of the current one are ignored, so no redraw or
                  // notification happens for tiny changes.
                  if (IsEqual(_density, value))
                        return;

                  _density = FilterDensityValue(value);
                  Redraw();
                  OnPropertyChanged(nameof(Density)); // MVVM
            }
      }

      public string AddElevation
      {
            get => _addElevation;
            set
            {
                  // The raw text is stored even when it does not parse; only the brush signals
                  // invalid input, so readers must parse again.
                  _addElevation = value;

                  var parseSucceed = ServiceContainer.GetUnitsManager().StringToDoubleByProjectUnits(_addElevation,
                        InternalUnitType.Length, out _);
                  TextBoxBrush = parseSucceed ? ViewColors.ValidBrush : ViewColors.InvalidBrush;

                  OnPropertyChanged(nameof(AddElevation)); // MVVM
            }
      }

      public SolidColorBrush TextBoxBrush
      {
            get => _textBoxBrush;
            set
            {
                  _textBoxBrush = value;
                  OnPropertyChanged(nameof(TextBoxBrush)); // MVVM
            }
      }

      public FaceScope AddFaceMode
      {
            get => _addFaceMode;
            set
            {
                  _addFaceMode = value;
                  OnPropertyChanged(nameof(AddFaceMode));
            }
      }

      #endregion

      #region Методы

      private double FilterDensityValue(double value)
      {
            // Example: 0.9995 is within 0.001 of 1.0 and becomes exactly 1.0; 0.7 matches no
            // option and is kept as is.
            return _densityOptions.Any(option => IsEqual(option, value))
                  ? _densityOptions.FirstOrDefault(option => IsEqual(option, value))
                  : value;
      }

      private bool IsEqual(double valueOne, double valueTwo) => Math.Abs(valueOne - valueTwo) < 0.001;

      private void AddHeightOffset(object commandParameter)
      {
            var parse = ServiceContainer.GetUnitsManager().StringToDoubleByProjectUnits(AddElevation, InternalUnitType.Length, out _);

            // Redraws only when the text parses as a length in project units; invalid input is
            // silently ignored.
            if (parse)
                  Redraw();
      }

      private void Redraw()
      {
            ServiceContainer.GetActiveUIDocument().Publish(CommandId.ResetSketch);
            ServiceContainer.GetKeyboardMouseState().ResetAfterTabSwitch();
      }

      public LayerDensity BuildFaceOffsetParams()
      {
            var tryParseAddElevation = ServiceContainer.GetUnitsManager().StringToDoubleByProjectUnits
                  (AddElevation, InternalUnitType.Length, out var addElevation);
            // An unparsable elevation yields an invalid LayerDensity rather than a default offset.
            if (!tryParseAddElevation)
                  return LayerDensity.CreateInvalid();

            return new LayerDensity(Density, addElevation, true);
      }

      /// <summary>
      /// Sets the field directly, bypassing snapping, the equality check and Redraw; only the
      /// notification is raised.
      /// </summary>
      public void SetDensityValue(double value)
      {
            _density = value;
            OnPropertyChanged(nameof(Density));
      }

      public FaceElevationOptions BuildElevationSettings()
      {
            var tryParseAddElevation = ServiceContainer.GetUnitsManager().StringToDoubleByProjectUnits
                  (AddElevation, InternalUnitType.Length, out var addElevation);

            // Unlike BuildFaceOffsetParams, an unparsable elevation falls back to 0 here instead
            // of producing an invalid result.
            return new FaceElevationOptions(tryParseAddElevation ? addElevation : 0, AddFaceMode);
      }

      #endregion
}
