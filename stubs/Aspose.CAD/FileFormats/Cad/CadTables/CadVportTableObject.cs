// Stand-in for Aspose.CAD: a viewport of a drawing: its name and view direction.
using Aspose.CAD.FileFormats.Cad.CadObjects;

namespace Aspose.CAD.FileFormats.Cad.CadTables
{
    public class CadVportTableObject
    {
        public string Name { get; set; }

        public Cad3DPoint ViewDirection { get; set; }
    }
}
