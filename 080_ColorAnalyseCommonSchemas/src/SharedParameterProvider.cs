/*
 * Keeps a static table from ParameterGroupKind to a parameter definition whose GUID and name are
 * read from StringResources. It also holds the document and application used by the parameter
 * setter.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal sealed partial class SharedParameterProvider : IElementParameterSetter
{
    /// <summary>
    /// Only ParameterGroupKind.Default has an entry. The GUID is parsed during type initialization,
    /// so a malformed resource string fails there.
    /// </summary>
    private static Dictionary<ParameterGroupKind, ParameterDefinitionInfo> _definitions =
        new Dictionary<ParameterGroupKind, ParameterDefinitionInfo>
        {
            {
                ParameterGroupKind.Default,
                new ParameterDefinitionInfo(new Guid(StringResources.Get(-203469967)), StringResources.Get(-203469938))
            }
        };

    private Document _document;
    private Autodesk.Revit.ApplicationServices.Application _application;

    /// <summary>
    /// An immutable GUID and name pair, of which only Name is exposed.
    /// </summary>
    private sealed class ParameterDefinitionInfo
    {
        private readonly Guid _guid;
        private readonly string _name;

        public ParameterDefinitionInfo(Guid guid, string name)
        {
            _guid = guid;
            _name = name;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }
    }
}
