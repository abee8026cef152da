/*
 * Registers and posts Revit failure messages saying a reference surface has no points, with one
 * definition for each topography element type. Init creates two GUID-keyed definitions: an error
 * for a topography surface and a warning for a toposolid. Post relies on those definitions being
 * registered first. It picks one by element type and hands a FailureMessage to the document's
 * failure processing.
 */
using System;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NoPointsInReferenceSurfaceMessageNS
{
    /// <summary>
    /// Сообщение, выводящееся при проверке наличия точек у конструируемой поверхности
    /// </summary>
    class NoPointsInReferenceSurfaceMessage: INoPointsInReferenceSurfaceMessage
    {
        /// <summary>
        /// Создание сообщения
        /// </summary>
        public void Init()
        {
            var multiLanguageManager = IoCContainer.ResolveMain<IMultiLangManager>();

            // Missing points on a topography surface are an error, while the toposolid case below
            // only warns.
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_topographySurfaceMessageGuid),
                FailureSeverity.Error, multiLanguageManager.GetValue(MultiLangKey.ErrorNoPoints));

            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_toposolidMessageGuid),
                FailureSeverity.Warning, multiLanguageManager.GetValue(MultiLangKey.NoPointsToposolid));
        }

        /// <summary>
        /// Вывод сообщения
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="topoElemType"></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public void Post(Document doc, TopoElemType topoElemType)
        {
            // Invalid posts nothing, and any value outside the three handled cases throws
            // ArgumentOutOfRangeException.
            switch (topoElemType)
            {
                case TopoElemType.TopographySurface:
                    PostFailureMessage(doc, _topographySurfaceMessageGuid);
                    break;
                case TopoElemType.Toposolid:
                    PostFailureMessage(doc, _toposolidMessageGuid);
                    break;
                case TopoElemType.Invalid:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(topoElemType), topoElemType, null);
            }
        }

        /// <summary>
        /// These GUIDs tie Post to the definitions Init registered, so changing one side alone
        /// breaks the lookup.
        /// </summary>
        private Guid _toposolidMessageGuid= new Guid("4ADCFF33-F26F-48FD-BB7F-7BE75B33723A");


        private Guid _topographySurfaceMessageGuid=new Guid("3B2E80A7-AA18-4710-9034-90F96F2EF398");


        private void PostFailureMessage(Document document, Guid messageGuid)
        {
            var message = new FailureMessage(new FailureDefinitionId(messageGuid));

            // Posting needs a transaction open on the document, and the message is handled when
            // that transaction's failures are processed.
            document.PostFailure(message);
        }
    }
}
