// Stand-in for the host (Revit API): what the host hands the FamilyLoadedIntoDocument handlers.
using System;

namespace Autodesk.Revit.DB.Events
{
    public class FamilyLoadedIntoDocumentEventArgs : EventArgs
    {
        public FamilyLoadedIntoDocumentEventArgs(Document document, string familyName, string familyPath, RevitAPIEventStatus status = RevitAPIEventStatus.Succeeded)
        {
            Status = status;
            Document = document;
            FamilyName = familyName;
            FamilyPath = familyPath;
        }

        public Document Document { get; }

        public string FamilyName { get; }

        public string FamilyPath { get; }

        public RevitAPIEventStatus Status { get; }
    }
}
