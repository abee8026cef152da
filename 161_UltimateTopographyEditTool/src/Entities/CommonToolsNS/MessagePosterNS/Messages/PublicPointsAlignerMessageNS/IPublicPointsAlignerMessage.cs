/*
 * Posts for a Document and a list of PublicAlignerNS.AlignmentData items and returns an
 * InValidElevationResult. Init takes no arguments.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages.PublicPointsAlignerMessageNS
{
    internal interface IPublicPointsAlignerMessage
    {
        InValidElevationResult Post(Document doc, IList<PublicAlignerNS.AlignmentData> datas);
        void Init();
    }
}
