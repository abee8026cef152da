/*
 * Switches the add-in between its alignment modes inside Revit's external-event context. The
 * constructor builds the mode list, the editor window and its view model, and publishes them
 * through static fields, so a newly constructed handler replaces whatever the previous one
 * published and resets the static flags. A caller sets the static ActiveMode and then gets Execute
 * to run. Execute stops the running mode, looks up the mode whose definition equals ActiveMode,
 * and starts it. PreviousUIMode keeps the mode that was running before the last switch.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.DrapeMode.Management;
using AlignmentCreator.Common.Modes.DrawingMode.Management;
using AlignmentCreator.MVVM.ViewModels;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AlignmentCreator.Common.Modes.SelectionMode;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Management;

namespace AlignmentCreator.Common.UIController
{
    public class UIControlHandler : IExternalEventHandler
    {
        private Document _doc;

        public static ExternalEvent Instance;
        public static UIControlHandler HandlerInstance;

        private static UIAlignmentModes _activeMode;

        internal List<IAlignmentMode> AlignmentModes = new List<IAlignmentMode>();
        public static bool EscSentProgrammatically = false;
        public static bool IsClosing = false;

        public static bool StayInCurrentMode = false;

        /// <summary>
        /// Предыдущий режим UI.
        /// </summary>
        public IAlignmentMode PreviousUIMode;

        /// <summary>
        /// Текущий активный UI-режим (IAlignmentMode).
        /// </summary>
        public IAlignmentMode ActiveUIMode;

        public static bool IsInitializated = false;
        public static AlignmentCreatorViewModel ViewModel;
        public static AlignmentEditorWindow Window;

        public UIControlHandler(Document doc)
        {
            _doc = doc;
            IsInitializated = false;

            // One EditMode object is created and also handed to the selection, drape and
            // cross-section modes, so all of them work against the same edit state as this list
            // entry.
            EditMode editMode = new EditMode(doc);
            AlignmentModes.Add(editMode);
            AlignmentModes.Add(new LineCreationMode(doc));
            AlignmentModes.Add(new DrawingModeBySketch(doc));
            AlignmentModes.Add(new SelectionMode(doc, editMode));
            AlignmentModes.Add(new DrapeMode(doc, editMode));
            AlignmentModes.Add(new CrossSectionsMode(doc, editMode));

            Window = new AlignmentEditorWindow(doc);
            ViewModel = new AlignmentCreatorViewModel(Window);

            // This is set after ViewModel exists, so the setter's SwitchCrossSectionEnable call
            // reaches the new view model.
            ActiveMode = UIAlignmentModes.DefaultMode;
            IsClosing = false;
            EscSentProgrammatically = false;
            HandlerInstance = this;
        }
        string IExternalEventHandler.GetName() => "UIControlHandler";

        public static UIAlignmentModes ActiveMode
        {
            get => _activeMode;
            // The setter is static, and every assignment also updates the view model's
            // cross-section availability; while ViewModel is still null, only the field changes.
            set
            {
                _activeMode = value;
                ViewModel?.SwitchCrossSectionEnable(value);
            }
        }

        void IExternalEventHandler.Execute(UIApplication app)
        {
            // Only the first Execute after construction shows the window; the window is disabled
            // here and then re-enabled further down in the same call.
            if (!IsInitializated)
            {
                Window?.Show();
                if (Window != null)
                {
                    Window.IsEnabled = false;
                }
                IsInitializated = true;
            }
            // Stop runs before the lookup, so the outgoing mode ends before the next one starts;
            // if ActiveMode names the running mode, that mode is stopped and started again.
            // ActiveUIMode becomes null when no mode's definition equals ActiveMode, and then
            // nothing is started.
            ActiveUIMode?.Stop();
            PreviousUIMode = ActiveUIMode;
            ActiveUIMode = AlignmentModes.FirstOrDefault(x => x.GetUIModeDefinition().Equals(ActiveMode));

            // После возврата фокуса окно может остаться недоступным;
            // явное включение восстанавливает кликабельность окна.
            try { if (Window != null) Window.IsEnabled = true; } catch { }

            ActiveUIMode?.Start();
        }
    }
}
