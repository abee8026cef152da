/*
 * Links one family instance id to the integer ids of the walls it relates to.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;

namespace WalEditorAdvancedData {
    internal class CuttingId
    {
        public int fiId;
        public List<int> wallsId = new();
    }
}
