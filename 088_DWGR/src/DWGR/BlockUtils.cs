using System;
using System.Collections.Generic;
using System.Linq;

namespace DWGR
{
    public class BlockUtils
    {
        public BlockUtils()
        {
        }

        // Función para mapear los atributos de los bloques utilizando coordenadas X e Y
        public static List<clBlocks> MapBlocksttributesByCoords(List<clBlocks> blocks, List<clAcadEntity> acadEntities)
        {
            // Obtener una lista de tipos de bloques únicos en la lista de bloques
            var blocksTypes = blocks.Select(x => x.Name).Distinct().ToList();
            // Blocks whose type has no matching entity are still returned, just without attributes
            // or handle.
            List<clBlocks> blocksTemp;

            var results = new List<clBlocks>();

            // Procesar cada tipo de bloque por separado
            foreach (var blockType in blocksTypes)
            {
                // Filtrar bloques por tipo
                blocksTemp = blocks.Where(x => string.Equals(x.Name, blockType, StringComparison.CurrentCultureIgnoreCase)).ToList();
                // Entity names are matched ignoring case, so a block type matches entities whose
                // name differs only in letter case.
                var acadEntitiesTemp = acadEntities.Where(x => string.Equals(x.Name, blockType, StringComparison.CurrentCultureIgnoreCase)).ToList();

                // Mapear atributos para bloques por coordenadas
                var result = _MapBlocksttributesByCoords(blocksTemp, acadEntitiesTemp);

                // Si hay resultados, agregarlos a la lista de resultados
                if (result != null)
                {
                    results.AddRange(result);
                }
            }

            // Retornar la lista de resultados
            return results;
        }

        // Función interna para mapear los atributos de los bloques utilizando coordenadas X e Y
        private static List<clBlocks> _MapBlocksttributesByCoords(List<clBlocks> blocks, List<clAcadEntity> acadEntities)
        {
            // Ordenar los bloques y las entidades de Acad por coordenadas X e Y
            blocks = blocks.OrderBy(x => x.Origin.X).OrderBy(x => x.Origin.Y).ToList();
            // The second OrderBy replaces the first as primary key, so lists end up sorted by Y,
            // with X only breaking ties; blocks and entities must be sorted the same way for index
            // pairing to line up.
            acadEntities = acadEntities.OrderBy(x => x.X).OrderBy(x => x.Y).ToList();

            // Mapear los atributos y el handle de Acad a los bloques correspondientes
            for (int i = 0; i <= blocks.Count - 1; i++)
            {
                try
                {
                    // Pairing is purely by position in the sorted lists; if there are more blocks
                    // than entities, indexing past the end throws and the catch leaves those
                    // blocks unmapped.
                    blocks[i].AcadAttributes = acadEntities[i].Attributes;
                    blocks[i].AcadHandle = acadEntities[i].Handle;
                    // An empty or null image path never overwrites a path the block already has.
                    if (!string.IsNullOrEmpty(acadEntities[i].ImagePath)) blocks[i].ImagePath = acadEntities[i].ImagePath;
                }
                catch (Exception)
                {
                }
            }

            // Retornar la lista de bloques mapeados
            return blocks;
        }
    }
}
