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
            Description = options.Description;
            GUID = options.GUID;
            UserModifiable = options.UserModifiable;
            Visible = options.Visible;
        }
        private ForgeTypeId DataType { get; }
        public string Description { get; }
        public ForgeTypeId GetDataType() => DataType;
        public Guid GUID { get; }
        public bool UserModifiable { get; }
        public bool Visible { get; }
    }
}
