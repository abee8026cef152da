using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WizardPickObjects.MultiPickObject.Entities;

namespace WizardPickObjects.MultiPickObject
{
    /// <summary>
    /// Runs a pick-objects session on a document and reports the picked references.
    /// </summary>
    public class PickProcessor
    {
        private readonly Document _document;
        private readonly PickProcessorOptions _options;
        private MultiPickWizard _wizard;

        public PickProcessor(Document document, PickProcessorOptions options, SelectionMode selectionMode)
        {
            _document = document;
            _options = options;
            SelectionMode = selectionMode;
        }

        /// <summary>
        /// Ends the running session, keeping what was picked so far.
        /// </summary>
        public void Close() => _wizard?.Finish();

        /// <summary>
        /// Called by the session with the references picked so far.
        /// </summary>
        public void FinishAction(List<Reference> references)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(references));
        }

        /// <summary>
        /// The references that the last session ended with.
        /// </summary>
        public List<Reference> GetSelectedElements() => _wizard?.PrepareResults() ?? new List<Reference>();

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public SelectionMode SelectionMode { get; }

        /// <summary>
        /// The selection mode the last session used (a click pick until a session has run).
        /// </summary>
        public PostAction LastSelectionType => _wizard?.GetPreviousSelectionMode() ?? PostAction.PickObjectSelection;

        /// <summary>
        /// Runs the session until it is closed, starting from the given references.
        /// </summary>
        public void Start(IEnumerable<Reference> references = null)
        {
            _wizard = new MultiPickWizard(_document, _options, this);
            _wizard.Start(references);
        }
    }
}
