// Stand-in for the host (Revit API): a scope in which a sketch is edited; its transactions change the sketch's elements, and Commit ends the edit.
using System;

namespace Autodesk.Revit.DB
{
    public class SketchEditScope : IDisposable
    {
        public SketchEditScope(Document document, string transactionName)
        {
        }

        public void Commit(IFailuresPreprocessor failuresPreprocessor) => IsActive = false;

        public void Dispose() => IsActive = false;

        public bool IsActive { get; private set; }

        public void Start(ElementId sketchId) => IsActive = true;
    }
}
