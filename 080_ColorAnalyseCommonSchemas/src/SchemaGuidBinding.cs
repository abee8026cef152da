/*
 * Keeps the translator passed to its constructor and the connected element field GUID, which is
 * parsed from the SchemaFieldGuids constant each time an instance is created.
 */
using System;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Misc;
using ColorAnalyseCommonSchemas.Misc.ExstensionsNS;

internal sealed class SchemaGuidBinding : IDocumentInitializer
{
    private readonly IMultilangTranslator _translator;

    private Guid _connectedElementFieldGuid = new Guid(SchemaFieldGuids.connectedElement_Guid);

    public SchemaGuidBinding(IMultilangTranslator translator)
    {
        _translator = translator;
    }

}
