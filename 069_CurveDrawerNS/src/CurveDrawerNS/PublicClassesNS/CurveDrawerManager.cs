/*
 * Entry object that holds the plugin's main and additional user controls, the curve selection
 * provider and the options. Every property has a private setter, so outside code can only read
 * them. The constructor always leaves a usable Options object. The two handlers copy incoming
 * values into Options, whose property setters then notify the subscribers of
 * ToggleButtonElementChanged and IsUndoRedoChanged.
 */
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.View;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.ViewModel;
using CurveDrawerNS.Entities.PreviewCurveDrawerNS;
using CurveDrawerNS.Entities.PreviewNS.SequencesManagerNS;
using CurveDrawerNS.Entities.SelectionProviderNS;
using CurveDrawerNS.Misc;
using System.Windows.Controls;

namespace CurveDrawerNS.PublicClassesNS
{
    public class CurveDrawerManager
    {
        // Основной UserControl для плагина
        private UserControl _mainUserControl;

        // Дополнительный UserControl, который может быть null
        private UserControl _additionalUserControl;

        // Селектор кривых, с событиями подписок
        private ICurveDrawerSelectionProvider _curveDrawerSelectionProvider;

        // Опции, переданные в конструктор
        private CurveDrawerManagerOptions _options;


        /// <summary>
        /// A null argument is replaced by default options. A caller-supplied object is kept by
        /// reference, so later changes the caller makes to it are seen here.
        /// </summary>
        public CurveDrawerManager(CurveDrawerManagerOptions options = null)
        {
            Options = options ?? new CurveDrawerManagerOptions();
        }

        public UserControl MainUserControl
        {
            get => _mainUserControl;
            private set => _mainUserControl = value;
        }
        public UserControl AdditionalUserControl
        {
            get => _additionalUserControl;
            private set => _additionalUserControl = value;
        }
        public ICurveDrawerSelectionProvider CurveDrawerSelectionProvider
        {
            get => _curveDrawerSelectionProvider;
            private set => _curveDrawerSelectionProvider = value;
        }
        public CurveDrawerManagerOptions Options
        {
            get => _options;
            private set => _options = value;
        }

        /// <summary>
        /// Going through the property setter, not the field, is what raises
        /// ToggleButtonElementChanged with the new value.
        /// </summary>
        private void HandleToggleButtonElementChanged(object element)
        {
            if (Options != null)
                Options.ToggleButtonElement = element;
        }
        /// <summary>
        /// Assigning the property raises IsUndoRedoChanged, passing the same object on to
        /// listeners.
        /// </summary>
        private void HandleIsUndoRedoChanged (object isUndoRedoEnabled)
        {
            if (Options != null)
                Options.IsUndoRedoEnabled = isUndoRedoEnabled;
        }
    }
}
