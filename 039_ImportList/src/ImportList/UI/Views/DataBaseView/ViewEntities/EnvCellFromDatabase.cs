/*
 * Plain holder pairing a column name, an EnvPlantingParameter and a string value. It has no logic
 * of its own and raises no change notices.
 */
namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvCellFromDatabase
    {
        private string csColumnName;
        private EnvPlantingParameter csParameter;
        private string csValue;
        public EnvCellFromDatabase()
        {
        }
        public string ColumnName
        {
            get => csColumnName;
            set => csColumnName = value;
        }
        public EnvPlantingParameter Parameter
        {
            get => csParameter;
            set => csParameter = value;
        }
        public string Value
        {
            get => csValue;
            set => csValue = value;
        }
    }
}
