/*
 * Holds one database row as a list of cells; the constructor starts it empty so cells can be added
 * straight away.
 */
using System.Collections.Generic;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvDataFromDatabase
    {
        List<EnvCellFromDatabase> _DatabaseRow;
        public EnvDataFromDatabase()
        {
            _DatabaseRow = new List<EnvCellFromDatabase>();
        }

        public List<EnvCellFromDatabase> DatabaseRow
        {
            get { return _DatabaseRow; }
            set { _DatabaseRow = value; }
        }
    }
}
