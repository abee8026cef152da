namespace AlignToSurface.Entities.ExtensibleStorage
{
    using System;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;

    /// <summary>
    /// Reads the offset from the surface that a project keeps on its project information, in the tool's schema.
    /// </summary>
    public class OffsetStorage : IOffetStorage
    {
        private static readonly Guid SchemaGuid = new Guid("559ad933-6bb6-4395-9a51-770f52e20732");

        private const string FieldName = "Offset";

        public double Get(Document document)
        {
            var schema = Schema.Lookup(SchemaGuid);
            var entity = schema == null ? null : document.ProjectInformation?.GetEntity(schema);
            if (entity == null || !entity.IsValid())
            {
                return 0;
            }

            return entity.Get<double>(FieldName, UnitTypeId.Feet);
        }
    }
}
