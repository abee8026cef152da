#if REVIT2021
using Autodesk.Revit.DB.ExtensibleStorage;
#else
using Autodesk.Revit.DB.ExtensibleStorage;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    public interface IIsogypsumSourceSchemaBuilder
    {
        /// <summary>Создать схему</summary>
        Schema Build();
    }
}
