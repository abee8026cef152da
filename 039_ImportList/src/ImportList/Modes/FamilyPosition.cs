using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using ImportList.Common;
using ImportList.UI.Views.DataBaseView.ViewEntities;

namespace ImportList.Modes
{
    /// <summary>
    /// Инстанс конкретного семейства импорт-листа. Многие семейства могут 
    /// иметь один и тот же тип. Этот класс покажет какой инстанс семейства
    /// с определенным типом, как располагать в пространстве, какие задавать
    /// параметры и их значения.
    /// </summary>
    public class FamilyPosition
    {
        private Document _doc;

        /// <summary>
        /// Строка из Базы Данных
        /// </summary>
        public EnvDataFromDatabase DataRow;
        
        /// <summary>
        /// Имя семейства из Базы Данных
        /// </summary>
        public string FamilyTypeName = string.Empty;

        /// <summary>
        /// Точка вставки в модели
        /// </summary>
        public XYZ Position = XYZ.Zero;

        /// <summary>
        /// Параметры экземпляра
        /// </summary>
        public List<EnvCellFromDatabase> InstanceParameters = 
            new List<EnvCellFromDatabase>();

        /// <summary>
        /// Параметры типа
        /// </summary>
        public List<EnvCellFromDatabase> TypeParameters =
            new List<EnvCellFromDatabase>();

        public FamilyPosition(Document doc, EnvDataFromDatabase dataRow)
        {
            // The document is kept so coordinate values can be parsed in the document's context in
            // TryGetCoords.
            this._doc = doc;

            this.DataRow = dataRow;   

            // Попробовать спарсить координаты
            this.Position = this.TryGetCoords(dataRow);

            // Напарсить параметры экземпляра и параметры типа
            var traversedDataRow = dataRow.DatabaseRow
                .Where(i => i.Parameter != null)
                .ToList();

            var filteredRow = traversedDataRow
                .Where(i => i.Parameter.EnvParameterType == EnvParameterType.InstanceParameter);

            this.InstanceParameters = traversedDataRow
                .Where(i => filteredRow.Contains(i))
                .Where(i => i.Parameter.EnvParameterType == EnvParameterType.InstanceParameter)
                .ToList();

            this.TypeParameters = traversedDataRow
                .Where(i => i.Parameter.EnvParameterType == EnvParameterType.TypeParameter)
                .ToList();

            // Перенести столбец Семейство в Типовые параметры
            var typeNameParameter = this.InstanceParameters
                .FirstOrDefault(i => i.Parameter.Id == new ElementId(BuiltInParameter.SYMBOL_NAME_PARAM));

            // The family/type name cell is classified as an instance parameter. It is moved after
            // both lists are built so it is applied together with the type parameters. Moving it
            // earlier would let the TypeParameters assignment discard it.
            if (typeNameParameter != null)
            {
                this.InstanceParameters.Remove(typeNameParameter);
                this.TypeParameters.Add(typeNameParameter);
            }
        }

        /// <summary>
        /// Метод попробует спарсить координаты из строки.
        /// </summary>
        /// <param name="dataRow"></param>
        private XYZ TryGetCoords(EnvDataFromDatabase dataRow)
        {
            // Returns null unless both X and Y parse; a missing Z becomes 0. For example, X "10"
            // and Y "5" with no Z column give (10, 5, 0). If several cells map to the same
            // coordinate, the last parsable one wins.
            XYZ retVal = null;

            double? x = null;
            double? y = null;
            double? z = null;
            
            var coordRows = dataRow
                .DatabaseRow
                .Where(i => i.Parameter != null);

            foreach (var item in coordRows)
            {
                // A cell that throws while parsing is treated like one that failed to parse. The
                // remaining cells are still read.
                try
                {
                    double num = 0;
                    if (ImportListController.OldConnector.TryParseBig(this._doc, item.Value, ref num))
                    {
                        if (item.Parameter.Id.Equals(PlantingParameterHelper.CoordinateXId))
                        {
                            x = num;
                        }
                        else if (item.Parameter.Id.Equals(PlantingParameterHelper.CoordinateYId))
                        {
                            y = num;
                        }
                        else if (item.Parameter.Id.Equals(PlantingParameterHelper.CoordinateZId))
                        {
                            z = num;
                        }
                    }
                }
                catch { }
            }

            if (x != null && y != null)
            {
                retVal = new XYZ((double)x, (double)y, (double)(z == null ? 0 : z));
            }

            return retVal;
        }
    }
}
