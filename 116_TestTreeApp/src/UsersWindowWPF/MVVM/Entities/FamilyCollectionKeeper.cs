/*
 * Holds one static list of planting families that the whole application shares.
 * FamilyIdToImageSourceConverter reads it, and it stays null until it is assigned.
 */
using System.Collections.Generic;


namespace TestTreeApp.UsersWindowWPF.MVVM.Entities
{
    public static class FamilyCollectionKeeper
    {
        private static List<EnvPlantingFamilies> families;
        public static List<EnvPlantingFamilies> Families
        {
            get { return families; }
            set { families = value; }
        }
    }
}
