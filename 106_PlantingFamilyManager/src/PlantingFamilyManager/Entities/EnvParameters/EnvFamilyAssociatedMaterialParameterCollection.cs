using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Entities.EnvParameters
{
    /// <summary>
    /// The material parameters of one planting geometry, each once by its id.
    /// </summary>
    public class EnvFamilyAssociatedMaterialParameterCollection
    {
        public List<EnvFamilyAssociatedMaterialParameter> Parameters { get; set; } = new List<EnvFamilyAssociatedMaterialParameter>();

        /// <summary>
        /// Adds the parameter unless one with its id is held already; returns the one held.
        /// </summary>
        public EnvFamilyAssociatedMaterialParameter AddDistinctElement(EnvFamilyAssociatedMaterialParameter parameter)
        {
            EnvFamilyAssociatedMaterialParameter held = Parameters.FirstOrDefault(p => p.Id == parameter.Id);
            if (held != null)
            {
                return held;
            }
            Parameters.Add(parameter);
            return parameter;
        }
    }
}
