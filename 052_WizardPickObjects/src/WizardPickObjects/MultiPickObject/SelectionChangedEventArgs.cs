using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WizardPickObjects.MultiPickObject
{
    /// <summary>
    /// The references picked so far in a session.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(List<Reference> references)
        {
            References = references;
        }

        public List<Reference> References { get; }
    }
}
