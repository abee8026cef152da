// Stand-in for the host (Revit API): a rendering asset, a named set of properties.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Visual
{
    public class Asset : AssetProperty
    {
        private readonly List<AssetProperty> _properties = new List<AssetProperty>();

        /// <summary>Stand-in only: an asset of the given name and properties.</summary>
        public Asset(string name, params AssetProperty[] properties) : base(name)
        {
            _properties.AddRange(properties);
        }

        internal Asset Copy() => new Asset(Name, _properties.Select(p => p.Copy()).ToArray());

        internal override AssetProperty CopyProperty() => Copy();

        public AssetProperty FindByName(string name) => _properties.FirstOrDefault(p => p.Name == name);

        /// <summary>The library the asset comes from (empty: the document's own).</summary>
        public string LibraryName { get; set; } = string.Empty;

        public int Size => _properties.Count;
    }
}
