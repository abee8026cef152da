/*
 * Tracks one editable mesh point: a lowercase GUID Id, an inside flag, an optional family
 * instance, and its original and current positions, which start as the same XYZ instance.
 */
using System;
using Autodesk.Revit.DB;

namespace ModifyTopography.Common.Entities.SketchMesh
{
    class EditPoint
    {
        public string Id = string.Empty;
        public bool IsInsidePoint = false;
        public FamilyInstance FamilyInstance = null;
        public XYZ OriginalPoint = null;
        public XYZ CurrentPoint = null;

        // Ctor
        public EditPoint(XYZ point)
        {
            this.Id = Guid.NewGuid().ToString().ToLower();
            this.OriginalPoint = point;
            this.CurrentPoint = point;
        }
    }
}
