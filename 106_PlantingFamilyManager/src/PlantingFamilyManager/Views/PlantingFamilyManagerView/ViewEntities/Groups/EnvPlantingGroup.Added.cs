using System.Linq;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups
{
    public partial class EnvPlantingGroup
    {
        /// <summary>
        /// A group areas can be planted with (the softscape window offers only these): its floor type
        /// is in the document and it has at least one planting type.
        /// </summary>
        public bool IsValid => FloorRepresentation != null && DisplayableTypes.Any();
    }
}
