using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DWGR;
using DWGRCS.Common;
using DWGRCS.Translation;

namespace DWGRCS.MVVM.VM
{
    public partial class MainViewModel
    {
        /// <summary>
        /// True when the attribute's name, trimmed and in any letter case, is the parameter's name.
        /// </summary>
        public static bool CheckIfExistFormettedName(InstanceProperty parameter, clAcadAttribute attribute)
        {
            return string.Equals(parameter.Name?.Trim(), attribute.Name?.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The user picks a placed instance of a family that can stand for blocks; its type joins the
        /// offered types and its id is returned (-1 when the pick is cancelled).
        /// </summary>
        public static long SelectFamily(UIDocument uidoc, List<int> famSymbs)
        {
            Reference reference;
            try
            {
                reference = uidoc.Selection.PickObject(ObjectType.Element, new FamilyInsteadBlockSelectionFilter(), Dictionary.lbSelectFamilyInstacneItem);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return -1;
            }

            int symbolId = (int)((FamilyInstance)uidoc.Document.GetElement(reference)).Symbol.Id.Value;
            if (!famSymbs.Contains(symbolId))
                famSymbs.Add(symbolId);
            return symbolId;
        }
    }
}
