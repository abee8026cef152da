/*
 * Backs the railing dialog. It loads every railing type in the Revit document into a list and
 * restores the last chosen values from a WallRailingOptions. It exposes the two offsets as text
 * that is checked on every edit. Each change to the type or to either offset re-runs CheckValues,
 * which drives IsOkEnabled, and each offset setter also picks a valid or invalid brush for its own
 * text box. The OK command closes the window and then sets IsOk. The caller then reads IsOk and
 * builds the result through Options, which parses the texts back into lengths.
 */
using PasteRailing.Common.Colors;
using PasteRailing.Common.UnitConverterNS;
using PasteRailing.InterfaceWindow.View;
using PasteRailing.MainLogic;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

using View = PasteRailing.InterfaceWindow.View;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace PasteRailing.InterfaceWindow.VM
{
    public class ViewModel : INotifyPropertyChanged
    {
        private readonly Document _doc;
        private IList<Element> _comboBoxElements;

        private Element _selectedRailingType;
        private string _pathOffset;
        private string _endOffset;
        private bool _isJoin;

        private bool _isOkEnabled;
        private Brush _endOffsetBrush;
        private Brush _pathOffsetBrush;
        private bool _deleteExist;
        private bool _isOk = false;

        /// <summary>
        /// ComboBoxElements must be filled before GetSaveComboBoxElement runs, because that lookup
        /// searches the list. The stored lengths are turned into display text with
        /// UnitConverter.Format and go through the setters, so they are validated like user input.
        /// </summary>
        public ViewModel(Document doc, WallRailingOptions options)
        {
            _doc = doc;

            ComboBoxElements = GetComboBoxElements();

            SelectedRailingType = GetSaveComboBoxElement(options);
            PathOffset = UnitConverter.Format(options.OffsetPath ,MyUnits.Length);
            EndOffset = UnitConverter.Format(options.OffsetEnd, MyUnits.Length);
            IsJoin = options.JoinRailing;
            DeleteExist = options.DeleteExisting;

            // Starts false, so closing the window any way other than the OK command reports the
            // dialog as not accepted.
            IsOk = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Passes each offset text through UnitConverter.ResetValue and writes it back through the
        /// setters, which refreshes IsOkEnabled and both brushes. The window calls this whenever
        /// either offset box loses focus.
        /// </summary>
        public void ResetValues()
        {
            EndOffset = UnitConverter.ResetValue(EndOffset, MyUnits.Length);
            PathOffset = UnitConverter.ResetValue(PathOffset, MyUnits.Length);
        }

        private void ResetValuesCommandExecute(object o)
        {
            ResetValues();
        }

        /// <summary>
        /// Closes first and then sets IsOk. A null window is tolerated and the result is still
        /// marked as accepted.
        /// </summary>
        private void OkCommandExecute(View.ICloseable window)
        {
            window?.Close();
            IsOk = true;
        }

        private void CloseCommandExecute(View.ICloseable window)
        {
            window?.Close();
        }

        /// <summary>
        /// Each read builds a new command object around the same handler. The view passes itself as
        /// the ICloseable parameter.
        /// </summary>
        public RelayCommand<View.ICloseable> CloseCommand => new RelayCommand<View.ICloseable>(CloseCommandExecute);
        public RelayCommand<View.ICloseable> OkCommand => new RelayCommand<View.ICloseable>(OkCommandExecute);
        public RelayCommand ResetValuesCommand => new RelayCommand(ResetValuesCommandExecute);

        public IList<Element> ComboBoxElements
        {
            get => _comboBoxElements;
            set
            {
                _comboBoxElements = value;
                OnPropertyChanged(nameof(ComboBoxElements));
            }
        }

        public Element SelectedRailingType
        {
            get => _selectedRailingType;
            set
            {
                _selectedRailingType = value;
                // IsOkEnabled is recomputed before the change is announced, so anything reacting
                // to SelectedRailingType already sees the new OK state.
                IsOkEnabled = CheckValues();
                OnPropertyChanged(nameof(SelectedRailingType));
            }
        }

        public string PathOffset
        {
            get => _pathOffset;
            set
            {
                _pathOffset = value;
                // Parsing runs twice per edit: once inside CheckValues for the OK state and once
                // here for this box's colour. Only this box's brush changes, although CheckValues
                // also reads the other offset.
                IsOkEnabled = CheckValues();
                bool test = UnitConverter.TryParse(_pathOffset, MyUnits.Length, out double _);
                PathOffsetBrush = test ? TextBoxColors.ValidBrush : TextBoxColors.InvalidBrush;
                OnPropertyChanged(nameof(PathOffset));
            }
        }

        public string EndOffset
        {
            get => _endOffset;
            set
            {
                _endOffset = value;
                IsOkEnabled = CheckValues();
                bool test = UnitConverter.TryParse(_endOffset, MyUnits.Length, out double _);
                EndOffsetBrush = test ? TextBoxColors.ValidBrush : TextBoxColors.InvalidBrush;
                OnPropertyChanged(nameof(EndOffset));
            }
        }

        public bool IsJoin
        {
            get => _isJoin;
            set
            {
                _isJoin = value;
                OnPropertyChanged(nameof(IsJoin));
            }
        }
        public bool DeleteExist
        {
            get => _deleteExist;
            set
            {
                _deleteExist = value;
                OnPropertyChanged(nameof(DeleteExist));
            }
        }

        /// <summary>
        /// Has no change notification, because it is read after the dialog closes rather than
        /// bound.
        /// </summary>
        public bool IsOk { get => _isOk; private set => _isOk = value; }

        public bool IsOkEnabled
        {
            get => _isOkEnabled;
            set
            {
                _isOkEnabled = value;
                OnPropertyChanged(nameof(IsOkEnabled));
            }
        }
        public Brush EndOffsetBrush
        {
            get => _endOffsetBrush;
            set
            {
                _endOffsetBrush = value;
                OnPropertyChanged(nameof(EndOffsetBrush));
            }
        }
        public Brush PathOffsetBrush
        {
            get => _pathOffsetBrush;
            set
            {
                _pathOffsetBrush = value;
                OnPropertyChanged(nameof(PathOffsetBrush));
            }
        }

        public WallRailingOptions Options
        {
            get => GetNewOptions();
        }

        /// <summary>
        /// The TryParse results are not checked here; OK is only enabled while CheckValues finds
        /// both texts parse. The selected type is looked up again in the document by Id to take its
        /// UniqueId.
        /// </summary>
        private WallRailingOptions GetNewOptions()
        {          
            UnitConverter.TryParse(EndOffset, MyUnits.Length, out double oe);            
            UnitConverter.TryParse(PathOffset, MyUnits.Length, out double op);

            var options = new WallRailingOptions(op, oe, IsJoin, DeleteExist)
            {
                Document = _doc,
                RailingTypeUniqueId = _doc.GetElement(SelectedRailingType.Id).UniqueId
            };
            return options;
        }

        /// <summary>
        /// True only when a type is selected and both offset texts parse as lengths. For example,
        /// with a type chosen and PathOffset parsing but EndOffset rejected, it returns false and
        /// OK is greyed out.
        /// </summary>
        private bool CheckValues()
        {
            bool isValidType = SelectedRailingType != null;
            bool isValidPathOffset = UnitConverter.TryParse(PathOffset, MyUnits.Length, out double _);
            bool isValidEndOffset = UnitConverter.TryParse(EndOffset, MyUnits.Length, out double _);
            
            bool result = isValidType && isValidPathOffset && isValidEndOffset;

            return result;
        }

        /// <summary>
        /// Prefers the type whose UniqueId was saved in the options. If no type matches, it falls
        /// back to the first type. With no railing types at all it returns null, which keeps OK
        /// disabled.
        /// </summary>
        private Element GetSaveComboBoxElement(WallRailingOptions options)
        {
            var result = ComboBoxElements.FirstOrDefault(e => e.UniqueId == options.RailingTypeUniqueId)
                ?? ComboBoxElements.FirstOrDefault();

            return result;
        }

        /// <summary>
        /// Collects every RailingType element in the document in the collector's order, which also
        /// decides the fallback choice above.
        /// </summary>
        private IList<Element> GetComboBoxElements()
        {
            var comboBoxElements = new FilteredElementCollector(_doc)
                .OfClass(typeof(RailingType))
                .ToElements();
            return comboBoxElements;
        }
    }
}
