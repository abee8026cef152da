// Stand-in for Aspose.CAD: an entity of a drawing, with its handle and the entities it owns (an insert's attributes).
using System.Collections.Generic;

namespace Aspose.CAD.FileFormats.Cad.CadObjects
{
    public class CadBaseEntity
    {
        public List<CadBaseEntity> ChildObjects { get; } = new List<CadBaseEntity>();

        public string ObjectHandle { get; set; }
    }
}
