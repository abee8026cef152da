/*
 * Wraps a family symbol and exposes both the symbol and its name, for example as an item that a
 * list can show.
 */
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.CurbCreationWindowNS.ViewModel
{
    public class MyProfileType
    {
        private readonly FamilySymbol _familySymbol;

        public MyProfileType(FamilySymbol familySymbol)
        {
            _familySymbol = familySymbol;
        }

        public FamilySymbol FamilySymbol => _familySymbol;

        public string Name => _familySymbol.Name;
    }
}
