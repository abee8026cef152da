/*
 * Holds one database row as a list of cells. The constructor starts the list empty, so callers can
 * add cells to it without first creating it.
 */
using System.Collections.Generic;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvDataFromDatabase
    {
        private List<EnvCellFromDatabase> _databaseRow;

        public EnvDataFromDatabase()
        {
            _databaseRow = new List<EnvCellFromDatabase>();
        }

        public List<EnvCellFromDatabase> DatabaseRow { get => _databaseRow; set => _databaseRow = value; }

    }
}
