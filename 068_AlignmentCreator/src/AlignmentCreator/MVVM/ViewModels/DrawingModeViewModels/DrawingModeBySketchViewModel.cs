/*
 * Backs the sketch drawing panel with undo and redo commands and bindable flags for enabling those
 * buttons. Each command forwards to the selection provider reached through the sketch drawer and
 * its curve drawer manager; a null link anywhere in that chain, or an exception from the call,
 * makes the action do nothing. This class never sets the three flags itself beyond their false
 * defaults, so their values come from outside code.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc;
using AlignmentCreator.Common.Modes.DrawingMode.Management;

namespace AlignmentCreator.MVVM.ViewModels.DrawingModeViewModels
{
    public class DrawingModeBySketchViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private Document _document;
        /// <summary>
        /// Рабочий файл (документ)
        /// </summary>
        public Document Document
        {
            get => _document;
            set
            {
                _document = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The sketch mode object from the constructor; Undo and Redo reach the drawing through it.
        /// </summary>
        private DrawingModeBySketch _drawingModeBySketch;

        private bool _isUndoRedoEnabled = false;

        private bool _isUndoEnabled = false;

        /// <summary>
        /// Like the other two flags, it notifies bindings on every set, even when the value does
        /// not change.
        /// </summary>
        public bool IsUndoRedoEnabled
        {
            get => _isUndoRedoEnabled;
            set
            {
                _isUndoRedoEnabled = value;
                OnPropertyChanged();
            }
        }
        
        private bool _isRedoEnabled = false;

        public bool IsUndoEnabled
        {
            get => _isUndoEnabled;
            set
            {
                _isUndoEnabled = value;
                OnPropertyChanged();
            }
        }
        
        public bool IsRedoEnabled
        {
            get => _isRedoEnabled;
            set
            {
                _isRedoEnabled = value;
                OnPropertyChanged();
            }
        }

        public DrawingModeBySketchViewModel(Document doc, DrawingModeBySketch drawingModeBySketch)
        {
            Document = doc;
            _drawingModeBySketch = drawingModeBySketch;
        }

        /// <summary>
        /// A new RelayCommand is built on every read; its parameter is ignored by the handler.
        /// </summary>
        public RelayCommand UndoCommand
        {
            get
            {
                return new RelayCommand(UndoCommandClick, null);
            }
        }
        
        public RelayCommand RedoCommand
        {
            get
            {
                return new RelayCommand(RedoCommandClick, null);
            }
        }

        public void Undo()
        {
            try
            {
                // Null-conditional access ends quietly at the first missing link, so undo does
                // nothing when no selection provider exists yet.
                _drawingModeBySketch?.SketchDrawer?.CurveDrawerManager?.CurveDrawerSelectionProvider?
                    .AlignmentToolsUndo();
            }
            catch (Exception)
            {
            }
        }

        public void Redo()
        {
            try
            {
                // Mirrors Undo: a missing link or a thrown exception leaves the sketch unchanged.
                _drawingModeBySketch?.SketchDrawer?.CurveDrawerManager?.CurveDrawerSelectionProvider?
                    .AlignmentToolsRedo();
            }
            catch (Exception)
            {
            }
        }

        private void UndoCommandClick(object a)
        {
            Undo();
        }

        private void RedoCommandClick(object a)
        {
            Redo();
        }
    }
}
