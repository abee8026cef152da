/*
 * Wraps a FamilySymbol with a display name of the form FamilyName:Name, so family Door with type
 * 900x2100 gives Door:900x2100.
 */
using Autodesk.Revit.DB;

namespace DWGRCS.MVVM.VM;

public class FamilyInsteadBlockItemElem
{
    public FamilyInsteadBlockItemElem(FamilySymbol familySymbol)
    {
        Element = familySymbol;
        Name = familySymbol.FamilyName + ":" + familySymbol.Name;
    }

    public Element Element { get; }

    public string Name { get; }
}
