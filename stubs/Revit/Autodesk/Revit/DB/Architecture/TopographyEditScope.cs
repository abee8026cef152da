// Stand-in for the host (Revit API): the edit mode of one topography surface, started outside transactions; its points change only while it is active.
using System;

namespace Autodesk.Revit.DB.Architecture
{
    public class TopographyEditScope : IDisposable
    {
        private readonly Document _document;
        private TopographySurface _surface;

        public TopographyEditScope(Document document, string transactionName)
        {
            _document = document;
        }

        /// <summary>The failures still pending go to the preprocessor; it may roll the scope back.</summary>
        public TransactionStatus Commit(IFailuresPreprocessor failuresPreprocessor)
        {
            if (!IsActive)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The edit scope is not active.");
            if (_document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction is still open.");
            var result = failuresPreprocessor.PreprocessFailures(new FailuresAccessor(_document.PendingFailures, _document));
            _document.PendingFailures.Clear();
            End();
            return result == FailureProcessingResult.ProceedWithRollBack ? TransactionStatus.RolledBack : TransactionStatus.Committed;
        }

        public void Dispose()
        {
            if (IsActive)
                End();
        }

        private void End()
        {
            _surface.IsInEditScope = false;
            _surface = null;
        }

        /// <summary>Ends the scope; the points it changed stay as the transactions inside it left them.</summary>
        public void Cancel()
        {
            if (!IsActive)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The edit scope is not active.");
            End();
        }

        public bool IsActive => _surface != null;

        public ElementId Start(ElementId topoSurfaceId)
        {
            if (IsActive)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The edit scope is already active.");
            if (_document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The edit scope starts outside transactions.");
            _surface = _document.GetElement(topoSurfaceId) as TopographySurface
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a topography surface.");
            _surface.IsInEditScope = true;
            return topoSurfaceId;
        }
    }
}
