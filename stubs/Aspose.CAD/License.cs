// Stand-in for Aspose.CAD: the library's licence; no licence is shipped here, and the stand-in applies none.
using System.IO;

namespace Aspose.CAD
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
        }
    }
}
