/*
 * Holds the shared state of a multi-line pick session: the current post-action, selection mode,
 * highlight action, cycle counter and flags, plus the active document, its open views and an
 * InterfaceManager. The constructor reads the active UI document, gathers the open views and runs
 * the interface manager's initialisation inside its own transaction, so it can only be built where
 * a transaction may be started. Other classes read and write the plain properties between steps,
 * and LineSelector and ReferenceComparer reach this same instance through
 * ApplicationSettings.LineSelectionState.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ML.NewPickObjectAndOptionsBar.MultipleLinesSelection
{
    using View = Autodesk.Revit.DB.View;
    public class LineSelectionState
    {
        /// <summary>
        /// Every backing field is hidden from the debugger so that only the matching public
        /// property shows when the object is inspected.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PostAction _postAction;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SelectionMode _selectionMode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private HighlightAction _highlightAction;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _pickObjectCycleNumber;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isReferenceSame;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
        private Document _doc;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
        private IList<View> _activeViews;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
        private InterfaceManager _interfaceManager;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
        private ReferenceComparer _referenceComparer;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] 
        private bool _isWorkplanePicked;

        public LineSelectionState(UIApplication uiapp)
        {
            IsWorkplanePicked = false;
            ActiveViews = GetActiveViews(uiapp);
            InterfaceManager = new InterfaceManager();
            // Doc is assigned before the transaction is created because the transaction is opened
            // on it.
            Doc = uiapp.ActiveUIDocument.Document;
            var transaction = new Transaction(Doc);
            // InterfaceManager.Init runs inside a named transaction; if it throws, Commit is
            // skipped and the finally block disposes the transaction without committing it.
            try
            {
                transaction.Start("InitializeInterface");
                InterfaceManager.Init(uiapp);
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
            }
        }

        public PostAction PostAction
        {
            get => _postAction;
            set => _postAction = value;
        }

        public SelectionMode SelectionMode
        {
            get => _selectionMode;
            set => _selectionMode = value;
        }

        public HighlightAction HighlightAction
        {
            get => _highlightAction;
            set => _highlightAction = value;
        }

        public int PickObjectCycleNumber
        {
            get => _pickObjectCycleNumber;
            set => _pickObjectCycleNumber = value;
        }

        public bool IsReferenceSame
        {
            get => _isReferenceSame;
            set => _isReferenceSame = value;
        }

        public Document Doc
        {
            get => _doc;
            set => _doc = value;
        }

        public IList<View> ActiveViews
        {
            get => _activeViews;
            set => _activeViews = value;
        }

        public InterfaceManager InterfaceManager
        {
            get => _interfaceManager;
            set => _interfaceManager = value;
        }

        public ReferenceComparer ReferenceComparer
        {
            get => _referenceComparer;
            set => _referenceComparer = value;
        }

        public bool IsWorkplanePicked
        {
            get => _isWorkplanePicked;
            set => _isWorkplanePicked = value;
        }

        /// <summary>
        /// Maps every open UI view of the active document to its element by id and drops ids that
        /// resolve to null, so two open views whose elements both exist give a list of two. The
        /// list is a snapshot taken at construction and does not follow views opened later.
        /// </summary>
        private IList<View> GetActiveViews(UIApplication uiApplication)
        {
            var activeUiViews = uiApplication.ActiveUIDocument.GetOpenUIViews().Select(uiView => uiView.ViewId)
                .Select(viewId => uiApplication.ActiveUIDocument.Document.GetElement(viewId)).Where(element => element != null).Cast<View>().ToList();
            return activeUiViews;
        }
    }
} 
