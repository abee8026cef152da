// Stand-in for the host (Revit API): a shared parameter definition of a shared parameter file.
using System;
namespace Autodesk.Revit.DB
{
    public class ExternalDefinition : Definition
    {
        public ExternalDefinition(ExternalDefinitionCreationOptions options)
        {
            Name = options.Name;
            DataType = options.DataType;
            GUID = options.GUID;
        }
        private ForgeTypeId DataType { get; }
        public ForgeTypeId GetDataType() => DataType;
        public Guid GUID { get; }
    }
}
