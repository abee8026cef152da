/*
 * Registers two Revit failure definitions with localized texts, then posts one of them to a
 * document according to the kind of topography element. Init must run before Post, because each
 * posted FailureMessage points to a definition registered under the same GUID. Toposolids get an
 * error-severity failure and topography surfaces a warning-severity one.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using System;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NoPointsInReferenceSurfaceMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class NoPointsInReferenceSurfaceMessage : INoPointsInReferenceSurfaceMessage
    {
        /// <summary>
        /// These fixed GUIDs tie each definition created in Init to the messages that Post builds
        /// later, so changing one breaks that link.
        /// </summary>
        private Guid _toposolidMessageGuid = new("e51858ee-9e47-431d-b4af-8d65624e28a6");
        private Guid _topographySurfaceMessageGuid = new("86177AA2-C8B7-4061-8071-5817A57424CF");

        public void Init()
        {

            var container = IoCContainer.ResolveMain<IMultiLangManager>();

            FailureDefinition.CreateFailureDefinition(
                new FailureDefinitionId(_toposolidMessageGuid),
                FailureSeverity.Error,
                container.GetValue(MultiLangKey.Err004));

            FailureDefinition.CreateFailureDefinition(
                new FailureDefinitionId(_topographySurfaceMessageGuid),
                FailureSeverity.Warning,
                container.GetValue(MultiLangKey.Err005));
        }

        public void Post(Document doc, TopoElemType topoElemType)
        {
            switch (topoElemType)
            {
                case TopoElemType.TopographySurface:
                    {
                        PostFailureMessage(doc, _topographySurfaceMessageGuid);
                    }
                    break;
                case TopoElemType.Toposolid:
                    {
                        PostFailureMessage(doc, _toposolidMessageGuid);
                    }
                    break;
                // Invalid posts nothing and returns quietly.
                case TopoElemType.Invalid:
                    {
                        break;
                    }
                // Any value outside the three handled enum cases throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(topoElemType), topoElemType, null);
            }
        }

        /// <summary>
        /// Revit handles the posted failure through the document's failure processing when the
        /// current transaction ends.
        /// </summary>
        private void PostFailureMessage(Document document, Guid messageGuid)
        {
            var message = new FailureMessage(new FailureDefinitionId(messageGuid));
            document.PostFailure(message);
        }
    }
}
