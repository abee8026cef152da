/*
 * Shows the user which sketch curves are invalid by drawing them as temporary Generic Model
 * DirectShapes and posting a warning that offers to delete them. Init registers the warning with a
 * DeleteElements resolution. Post relies on that registration and opens its own transaction. It
 * creates one DirectShape per curve group, names them as failing elements and commits so Revit's
 * failure handling runs. The result comes from the commit status and from whether any created
 * shape survived. The stored ids let GetValidDirShapeIds return the shapes still present
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.IoC;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NotValidSketchCurvesMessageNS
{
    /// <summary>
    /// Сообщение, выводящееся при проверке кривых эскиза
    /// </summary>
    class NotValidSketchCurvesMessage : INotValidSketchCurvesMessage
    {
        /// <summary>
        /// A new Guid is built from the same string on each access, so Init and Post agree on the
        /// definition id.
        /// </summary>
        private Guid _guid => new Guid("773D6422-C694-4079-B202-9C3C52A987C9");

        /// <summary>
        /// Set by Post and read by GetValidDirShapeIds, so it reflects the latest Post call.
        /// </summary>
        private IList<ElementId> _dirShapeIdsToDelete;

        /// <summary>
        /// Создание сообщения
        /// </summary>
        public void Init()
        {
            var multiLanguageManager = IoCContainer.ResolveMain<IMultiLangManager>();

            // Warning severity with a DeleteElements resolution whose text comes from the
            // localized FixFailExtrapolation key.
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_guid),
                FailureSeverity.Warning, multiLanguageManager.GetValue(MultiLangKey.ErrorSketchCurvesInvisiblePoints))
                .AddResolutionType(FailureResolutionType.DeleteElements,
                multiLanguageManager.GetValue(MultiLangKey.FixFailExtrapolation), typeof(DeleteElements));
        }

        /// <summary>
        /// Вывод сообщения
        /// Используется для эскизов рельефа и сетей
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="curves"></param>
        /// <returns>Результат проверки (Подтвержден ли запрет создания первичных точек)</returns>
        public NotValidSketchCurvesMessageResult Post(Document doc, IList<IList<Curve>> curves)
        {
            using (var tr = new Transaction(doc))
            {
                tr.Start("Create and show");

                // One shape per inner curve list. The shapes must exist inside this transaction
                // before they can be named as failing elements.
                _dirShapeIdsToDelete = CreateDirectShapes(doc, curves); 

                var failureMessage = new FailureMessage(new FailureDefinitionId(_guid));

                failureMessage.SetFailingElements(_dirShapeIdsToDelete);

                // The resolution deletes exactly the created shapes, so choosing it removes every
                // marker.
                failureMessage.AddResolution(FailureResolutionType.DeleteElements,
                    DeleteElements.Create(doc, _dirShapeIdsToDelete));

                doc.PostFailure(failureMessage);

                // Commit runs failure processing, and the user's response to the warning decides
                // the outcome.
                var status=tr.Commit();

                // If failure processing rolled the transaction back, the shapes were not kept and
                // the result is PointsNeed.
                if(status.Equals(TransactionStatus.RolledBack))
                    return NotValidSketchCurvesMessageResult.PointsNeed;

                // For example, with three curve groups, keeping the warning leaves the three
                // shapes valid and gives Ok. Running the delete resolution removes all three and
                // gives Cancel.
                return _dirShapeIdsToDelete.Any(x => IsValidId(doc, x))
                    ? NotValidSketchCurvesMessageResult.Ok
                    : NotValidSketchCurvesMessageResult.Cancel;
            }
        }

        /// <summary>
        /// Создание временных объектов для отображения кривых, содержащих ошибки
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="curves"></param>
        /// <returns></returns>
        private IList<ElementId> CreateDirectShapes(Document doc, IList<IList<Curve>> curves)
        {
            // An empty curves list yields no ids, so Post then returns Cancel after a committed
            // transaction.
            return curves.Select(curve => CreateDirectShape(doc, curve)).ToList();
        }

        /// <summary>
        /// Фильтрация пользовательских DirectShape
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public IList<ElementId> GetValidDirShapeIds(Document doc)
        {
            // Keeps only ids that still resolve to live elements, for example after the user
            // deleted some shapes.
            return _dirShapeIdsToDelete.Where(x =>IsValidId(doc,x)).ToList();
        }
        private bool IsValidId(Document doc, ElementId id)
        {
            // InvalidElementId, a missing element and a no-longer-valid element all count as
            // invalid.
            if (!id.Equals(ElementId.InvalidElementId))
            {
                var element = doc.GetElement(id);
                return element?.IsValidObject ?? false;
            }

            return false;
        }

        /// <summary>
        /// Создание объекта DirectShape внутри текущего проекта
        /// </summary>
        /// <param name="doc">Текущий документ</param>
        /// <param name="curves">Кривые, которые необходимо отобразить</param>
        /// <returns></returns>
        private ElementId CreateDirectShape(Document doc, IList<Curve> curves)
        {
            // Requires an open transaction, which Post provides.
            var dirShape = DirectShape.CreateElement(doc,
                new ElementId(BuiltInCategory.OST_GenericModel));

            // Each curve is cast to GeometryObject because SetShape takes a list of geometry
            // objects.
            dirShape.SetShape(curves.Cast<GeometryObject>().ToList());
            return dirShape.Id;
        }
    }
}
