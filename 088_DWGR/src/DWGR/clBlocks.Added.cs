using System.Collections.Generic;

namespace DWGR
{
    public partial class clBlocks
    {
        /// <summary>
        /// The drawing layers that the block list is filtered by; the conversion command clears it at
        /// its start.
        /// </summary>
        public static List<string> itemInFilterDWGLayers;
    }
}
