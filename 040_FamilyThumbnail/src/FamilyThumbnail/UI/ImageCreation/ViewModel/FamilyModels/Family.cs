/*
 * Plain holder for one family's name, category, id text, system and editable flags and placement
 * type, with the Revit Family itself in FamilyDB; FamiliesByCategory reads IsSystemFamily and
 * FamilyCategory from it.
 */
using Autodesk.Revit.DB;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels
{
    public class Family
    {
        public string Name { get; set; }
        public Autodesk.Revit.DB.Category FamilyCategory { get; set; }
        public string Id { get; set; }
        public bool IsSystemFamily { get; set; }
        public bool IsEditable { get; set; }
        public FamilyPlacementType FamilyPlacementType { get; set; }
        public Autodesk.Revit.DB.Family FamilyDB { get; set; }
    }
}
