/*
 * Holds one cell read from a database table: the column name, the planting parameter linked to
 * that column, and the cell's text value. It has no logic of its own.
 */
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;

namespace PlantingFamilyManager.Views.PlantingDatabaseView.ViewEntities
{
    public class EnvCellFromDatabase
    {
        private string columnName;
        private EnvPlantingParameter parameter;
        private string value;

        public EnvCellFromDatabase() 
        {

        }
        public string ColumnName { get => columnName; set => columnName = value; }
        public EnvPlantingParameter Parameter { get => parameter; set => parameter = value; }
        public string Value { get => value; set => this.value = value; }
    }
}
