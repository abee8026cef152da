// Stand-in for Aspose.CAD: a drawing's block definitions by name.
using System.Collections.Generic;
using Aspose.CAD.FileFormats.Cad.CadObjects;

namespace Aspose.CAD.FileFormats.Cad
{
    public class CadBlockDictionary
    {
        private readonly Dictionary<string, CadBlockEntity> _blocks = new Dictionary<string, CadBlockEntity>();

        public CadBlockEntity this[string name] => _blocks[name];

        internal void Add(CadBlockEntity block) => _blocks[block.Name] = block;
    }
}
