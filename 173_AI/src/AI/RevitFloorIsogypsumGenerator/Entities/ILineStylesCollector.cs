using System.Collections.Generic;
#if REVIT2021
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB;
#endif
namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    /// <summary>Сборщик типов линий</summary>
    public interface ILineStylesCollector
    {
        /// <summary>Найти типы линии</summary>
        IEnumerable<GraphicsStyle> FindLineStyles(Document document);
    }
}
