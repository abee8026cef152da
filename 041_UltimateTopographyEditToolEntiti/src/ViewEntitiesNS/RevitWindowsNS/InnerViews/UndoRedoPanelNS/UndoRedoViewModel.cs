/*
 * Holds the single shared view model that the undo/redo panel binds to; it is created lazily on
 * first read of Instance. The constructor registers the new object with the undo/redo manager,
 * starts both actions disabled and resolves the curve sketch editor. Undo and Redo do nothing
 * while their flag is off; in sketch edit mode they step the sketch, otherwise they store the
 * action in the current state and send an Esc key press. The manager or other callers switch the
 * flags through SetUndoEnabled and SetRedoEnabled, which raise PropertyChanged for bindings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Managers.SelectionManagerNS;
using UltimateTopographyEditTool.Properties;
namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.UndoRedoPanelNS
{
    /// &lt;summary&gt;
    /// UndoRedoViewModel 
    /// &lt;/summary&gt;
    internal class UndoRedoViewModel : INotifyPropertyChanged
    {
        public static UndoRedoViewModel _instance; // Поле для хранения единственного экземпляра класса 
        private string _undoPathUri;
        private string _redoPathUri;
        public static UndoRedoViewModel Instance
        {
            get
            {
                // Проверяем, был ли создан экземпляр класса ранее
                return GetOrCreateInstance();
            }
        }

        /// <summary>
        /// The next read of Instance builds a fresh object, whose constructor registers it with the
        /// undo/redo manager again.
        /// </summary>
        public static void ResetInstance()
        {
            _instance = null;
        }

        private static UndoRedoViewModel GetOrCreateInstance()
        {
            if (_instance is null) // если нет экземпляра
            {
                _instance = new UndoRedoViewModel(); // создаем экземпляр
            }

            return _instance; // возвращаем экземпляр                      
        }

        ///&lt;summary&gt;
        /// INotifyPropertyChanged implementation
        ///&lt;/summary&gt;
        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        ///&lt;summary&gt;
        /// Initializing a new instance of the UndoRedoViewModel class.
        ///&lt;/summary&gt;
        public UndoRedoViewModel()
        {
            // Registration comes first, so the manager already holds this object when the flags
            // below are set.
            IoCContainer.UndoRedoManager.SetViewModel(this);
            // Both actions start disabled until SetUndoEnabled or SetRedoEnabled turns them on.
            IsRedoEnabled = false;
            IsUndoEnabled = false;
            _curveDrawerEditSketch = IoCContainer.ResolveMain<ICurveDrawerEditSketch>();
        }

        public string UndoPathUri
        {
            get => _undoPathUri;
            set
            {
                _undoPathUri = value;
                OnPropertyChanged();
            }
        }

        public string RedoPathUri
        {
            get => _redoPathUri;
            set
            {
                _redoPathUri = value;
                OnPropertyChanged();
            }
        }

        private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;

        public RelayCommand UndoCommand => new RelayCommand(Undo, null);

        private void Undo(object obj)
        {
            // A disabled command returns at once, so an invocation while the flag is off changes
            // nothing.
            if (!IsUndoEnabled)
                return;
            // In sketch edit mode the undo is applied to the sketch directly.
            if (_curveDrawerEditSketch.IsInEditSketchMode())
            {
                _curveDrawerEditSketch.UndoLast();
            }
            else
            {
                // Outside sketch mode nothing is undone here; the request is only stored as
                // PostAction, and then an Esc key press is sent.
                IoCContainer.CurrentState.PostAction = PostAction.Undo;
                IoCContainer.PressKey.Esc();
            }
            
        }
        
        public RelayCommand RedoCommand => new RelayCommand(Redo, null);

        private void Redo(object obj)
        {
            if (!IsRedoEnabled)
                return;
            // Same branching as Undo, with RedoLast in sketch mode and PostAction.Redo plus Esc
            // otherwise.
            if (_curveDrawerEditSketch.IsInEditSketchMode())
            {
                _curveDrawerEditSketch.RedoLast();
            }
            else
            {
                IoCContainer.CurrentState.PostAction = PostAction.Redo;
                IoCContainer.PressKey.Esc();
            }
        }

        /// <summary>
        /// Assigning through the property, not the field, raises PropertyChanged so bound controls
        /// refresh.
        /// </summary>
        public void SetUndoEnabled(bool isActive)
        {
            IsUndoEnabled = isActive;
        }
        public void SetRedoEnabled(bool isActive)
        {
            IsRedoEnabled = isActive;
        }

        private bool _isUndoEnabled;

        public bool IsUndoEnabled
        {
            get => _isUndoEnabled;
            set
            {
                // There is no equality check, so every assignment raises PropertyChanged, even
                // when the value has not changed.
                _isUndoEnabled = value;
                OnPropertyChanged();
            }
        }

        private bool _isRedoEnabled;

        public bool IsRedoEnabled
        {
            get => _isRedoEnabled;
            set
            {
                _isRedoEnabled = value;
                OnPropertyChanged();
            }
        }
    }
}
