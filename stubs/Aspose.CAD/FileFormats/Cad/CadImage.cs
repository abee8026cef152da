// Stand-in for Aspose.CAD: a drawing read from DXF text: its entities (inserts with their attributes), its block definitions and its viewports.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Aspose.CAD.FileFormats.Cad.CadObjects;
using Aspose.CAD.FileFormats.Cad.CadObjects.AttEntities;
using Aspose.CAD.FileFormats.Cad.CadObjects.Hatch;
using Aspose.CAD.FileFormats.Cad.CadObjects.Wipeout;
using Aspose.CAD.FileFormats.Cad.CadTables;

namespace Aspose.CAD.FileFormats.Cad
{
    public class CadImage : Image
    {
        public CadBlockDictionary BlockEntities { get; } = new CadBlockDictionary();

        public CadBaseEntity[] Entities { get; set; } = new CadBaseEntity[0];

        public List<CadVportTableObject> ViewPorts { get; } = new List<CadVportTableObject>();

        public void RemoveEntity(CadBaseEntity entity) => Entities = Entities.Where(e => e != entity).ToArray();

        /// <summary>The drawing's extents are not kept by the stand-in.</summary>
        public void UpdateSize(bool forceUpdate)
        {
        }

        internal static CadImage Read(string filePath)
        {
            string[] lines = File.ReadAllLines(filePath);
            if (lines.Length < 2 || lines[0].Trim() != "0" || lines[1].Trim() != "SECTION")
                throw new NotSupportedException("The drawing library's stand-in reads drawings in DXF text form only.");
            var pairs = new List<KeyValuePair<int, string>>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
                pairs.Add(new KeyValuePair<int, string>(int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture), lines[i + 1].Trim()));

            var image = new CadImage();
            var entities = new List<CadBaseEntity>();
            string section = null;
            CadBlockEntity block = null;
            CadBaseEntity owner = null;
            for (int i = 0; i < pairs.Count; i++)
            {
                if (pairs[i].Key != 0)
                    continue;
                string type = pairs[i].Value;
                var fields = new List<KeyValuePair<int, string>>();
                for (int j = i + 1; j < pairs.Count && pairs[j].Key != 0; j++)
                    fields.Add(pairs[j]);
                if (type == "SECTION")
                    section = fields.FirstOrDefault(f => f.Key == 2).Value;
                else if (type == "ENDSEC")
                    section = null;
                else if (section == "TABLES" && type == "VPORT")
                    image.ViewPorts.Add(new CadVportTableObject
                    {
                        Name = Text(fields, 2),
                        ViewDirection = new Cad3DPoint(Number(fields, 16), Number(fields, 26), Number(fields, 36)),
                    });
                else if (section == "BLOCKS" && type == "BLOCK")
                {
                    block = new CadBlockEntity { Name = Text(fields, 2) };
                    image.BlockEntities.Add(block);
                }
                else if (section == "BLOCKS" && type == "ENDBLK")
                    block = null;
                else if (section == "BLOCKS" && block != null)
                    block.Entities = block.Entities.Concat(new[] { Entity(type, fields) }).ToArray();
                else if (section == "ENTITIES" && type == "ATTRIB" && owner != null)
                    owner.ChildObjects.Add(Entity(type, fields));
                else if (section == "ENTITIES" && type == "SEQEND")
                    owner = null;
                else if (section == "ENTITIES")
                {
                    CadBaseEntity entity = Entity(type, fields);
                    entities.Add(entity);
                    owner = entity is CadInsertObject ? entity : null;
                }
            }
            image.Entities = entities.ToArray();
            return image;
        }

        private static CadBaseEntity Entity(string type, List<KeyValuePair<int, string>> fields)
        {
            CadBaseEntity entity;
            if (type == "INSERT")
                entity = new CadInsertObject
                {
                    Name = Text(fields, 2),
                    OriginalBlockName = Text(fields, 2),
                    InsertionPoint = new Cad3DPoint(Number(fields, 10), Number(fields, 20), Number(fields, 30)),
                };
            else if (type == "ATTRIB")
                entity = new CadAttrib { DefinitionTagString = Text(fields, 2), DefaultText = Text(fields, 1) };
            else if (type == "HATCH")
                entity = new CadHatch();
            else if (type == "WIPEOUT")
                entity = new CadWipeout();
            else
                entity = new CadBaseEntity();
            entity.ObjectHandle = Text(fields, 5);
            return entity;
        }

        private static string Text(List<KeyValuePair<int, string>> fields, int code) => fields.FirstOrDefault(f => f.Key == code).Value ?? string.Empty;

        private static double Number(List<KeyValuePair<int, string>> fields, int code) =>
            double.TryParse(Text(fields, code), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0.0;
    }
}
