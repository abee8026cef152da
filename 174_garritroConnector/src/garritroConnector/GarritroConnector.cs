using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;

namespace garritroConnector
{
    public class GarritroConnector
    {
        private ISelectionFilterProvider _handler;

        /// <summary>
        /// The version argument is ignored; every instance uses the same SelectionFilterProvider
        /// regardless of the number passed.
        /// </summary>
        public GarritroConnector(int revitVersion)
        {
            _handler = new SelectionFilterProvider();
        }

        /// <summary>
        /// VersionNumber is parsed as an integer, so a non-numeric version string throws
        /// FormatException before any provider is created.
        /// </summary>
        public GarritroConnector(Document doc)
            : this(Convert.ToInt32(doc.Application.VersionNumber))
        {
        }

        /// <summary>
        /// Проверяет, является ли элемент топосолидом
        /// </summary>
        public bool IsTopoSolid(Element el)
        {
            return _handler.IsTopoSolid(el);
        }

        public ISelectionFilter GetSelectionFilter()
        {
            return _handler.GetSelectionFilter();
        }

        /// <summary>
        /// Получение списка геометрических объектов топо элемента
        /// </summary>
        internal List<GeometryObject> GetToposolidGeometry(Element element)
        {
            return _handler.GetToposolidGeometryObjects(element);
        }
    }
}

/// <summary>
/// Abstraction over the version-specific library so GarritroConnector never references After24 directly.
/// </summary>
internal interface ISelectionFilterProvider
{
    bool IsTopoSolid(Element element);

    ISelectionFilter GetSelectionFilter();

    List<GeometryObject> GetToposolidGeometryObjects(Element element);
}
