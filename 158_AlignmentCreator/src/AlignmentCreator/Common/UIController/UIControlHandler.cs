/*
 * Decides which alignment mode is running, acting as the handler behind a Revit external event.
 * The constructor builds every mode, sharing one edit mode with the selection, drape and
 * cross-section modes. It also creates the editor window and its view model and publishes itself
 * and them through static fields. Other code sets ActiveMode and raises Instance; Execute then
 * stops the running mode and starts the one whose definition matches ActiveMode.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.Base;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Management;
using AlignmentCreator.Common.Modes.Core;
using AlignmentCreator.Common.Modes.DrawingMode.Management;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.Modes.DrapeMode.Management;
using AlignmentCreator.Common.Modes.SelectionMode;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.UIController.Managers;
using AlignmentCreator.Extensions;
using AlignmentCreator.MVVM.ViewModels;
using AlignmentCreator.MVVM.Views.UserControls;
using AlignmentCreator.MVVM.Views.UserControls.Windows;
using AlignmentCreator.Others;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace AlignmentCreator.Common.UIController
{
    public class UIControlHandler : IExternalEventHandler
    {
        #region Private Properties
        /// <summary>
        /// Searched in insertion order, so if two modes reported the same UIAlignmentModes only the
        /// first would ever start.
        /// </summary>
        internal List<IAlignmentMode> alignmentModes = new List<IAlignmentMode>();
        Document doc;
        #endregion

        #region Public Properties
        public static ExternalEvent Instance;
        public static UIControlHandler HandlerInstance;
        /// <summary>
        /// SelectionMode's pick loop runs until this becomes true, so Execute does not return from
        /// SelectionMode.Start before then.
        /// </summary>
        public static bool EscSentProgrammatically = false;
        public static bool IsClosing = false;
        public static bool StayInCurrentMode = false;
        public IAlignmentMode PreviousUIMode;
        public IAlignmentMode ActiveUIMode;
        public static bool IsInitializated = false;
        public static AlignmentCreatorViewModel ViewModel;
        public static AlignmentEditorWindow Window;

        /// <summary>
        /// Setting it only records the target and notifies the view model; the actual switch
        /// happens on the next Execute.
        /// </summary>
        public static UIAlignmentModes ActiveMode
        {    
            get
            {
                return _activeMode;
            }
            set
            {
                _activeMode = value;
                ViewModel?.SwitchCrossSectionEnable(value);
            }
        }
        static UIAlignmentModes _activeMode;
        #endregion
         
        #region Constructor
        public UIControlHandler(Document doc)
        {
            this.doc = doc;
            // Reset so the next Execute shows the new window before starting a mode.
            IsInitializated = false;

            var editMode = new Modes.EditMode.Management.EditMode(doc);

            alignmentModes.Add(editMode);
            alignmentModes.Add(new DefaultAlignmentMode(doc));
            alignmentModes.Add(new DrawingModeBySketch(doc));
            alignmentModes.Add(new Modes.SelectionMode.SelectionMode(doc, editMode));
            alignmentModes.Add(new DrapeMode(doc, editMode));
            alignmentModes.Add(new CrossSectionsMode(doc, editMode));

            // The window is created before the view model, which takes it, and ActiveMode is set
            // after both so SwitchCrossSectionEnable reaches this view model.
            Window = new AlignmentEditorWindow(doc);
            ViewModel = new AlignmentCreatorViewModel(Window);

            //Start from DefaultMode
            ActiveMode = UIAlignmentModes.DefaultMode;
            IsClosing = false;
            EscSentProgrammatically = false;
            HandlerInstance = this;
        }
        #endregion

        #region Public Voids
        void IExternalEventHandler.Execute(UIApplication app)
        { 
            // On the first run the window is shown but stays disabled until the new mode has been
            // chosen.
            if(!IsInitializated)
            {
                Window?.Show();
                if (Window is not null)
                {
                    Window.IsEnabled = false;
                }
                IsInitializated = true;
            }


            // Stop runs before the switch, and PreviousUIMode keeps the mode just stopped, which
            // is the same mode when ActiveMode has not changed.
            ActiveUIMode?.Stop();
            PreviousUIMode = ActiveUIMode;

            // No match leaves ActiveUIMode null, so no mode starts.
            ActiveUIMode = alignmentModes
                .FirstOrDefault(x => x.GetUIModeDefinition() == ActiveMode);

            try
            {
                if (Window is not null)
                {
                    Window.IsEnabled = true;
                }
            }
            catch { }
            ActiveUIMode?.Start();
        }
        #endregion

        #region Memebers
        string IExternalEventHandler.GetName()
        {
            return "Raise Control Event if needed";
        }
        #endregion
    }
}
