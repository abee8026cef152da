/*
 * Represents one database row as a list of cells. The constructor starts the list empty so cells
 * can be added without a null check.
 */
using System.Collections.Generic;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities
{
    public class EnvDataFromDatabase
    {
        private List<EnvCellFromDatabase> databaseRow;

        public EnvDataFromDatabase() 
        {
            DatabaseRow = new List<EnvCellFromDatabase>();
        }

        public List<EnvCellFromDatabase> DatabaseRow { get => databaseRow; set => databaseRow = value; }
    }
}
