/*
 * Wraps a Revit FamilySymbol so that a list can show a profile type by its name and still hand
 * back the symbol.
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
