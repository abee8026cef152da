/*
 * Assigns hosts to newly created curb elements, then finishes creation through Create. Hosting
 * runs inside one transaction group that is assimilated into a single undo step. Afterwards the
 * failure preprocessor reports the ids that failed. FixCreatedElements must return Succeed for
 * those before Create is called with the ids captured up front.
 */
using Autodesk.Revit.DB;
using PasteCurb.Common.DocumentWorkerNS;
using PasteCurb.Common.Enumerations;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Common.RevitElementsOperationsNS.ConileceAddNS;
using PasteCurb.Common.RevitElementsOperationsNS.SimilarWallFinderNS;
using PasteCurb.Common.RevitElementsOperationsNS.TransactWraperNS;
using PasteCurb.Entities.CurbCreatorNS.HostSetterNS;
using PasteCurb.Entities.MarkSetterNS;
using PasteCurb.Entities.MessagesNS.SetHostMessageNS;
using PasteCurb.Entities.MessagesNS.TessellateToLineMessageNS;
using PasteCurb.Entities.SetHostFailurePreprocessorNS;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class CurbHostSetter : IHostSetter
{
    private readonly ISetHostFailurePreprocessor _failurePreprocessor;
    private readonly ITessellateToLineMessage _messageTool;
    private readonly IMultiLangService _mlm;
    private Document _doc;

    public CurbHostSetter(
        ISetHostFailurePreprocessor failurePreprocessor,
        ITessellateToLineMessage messageTool,
        IMultiLangService mlm)
    {
        _failurePreprocessor = failurePreprocessor;
        _messageTool = messageTool;
        _mlm = mlm;
    }

    public CurbCreationResult SetHosts(IList<Element> created)
    {
        // An empty input cannot supply a document, so it ends as Rollback.
        if (!created.Any())
        {
            return CurbCreationResult.Rollback;
        }

        _doc = created.First().Document;
        // Ids are captured before hosting, so Create receives the same set whether or not repairs
        // ran.
        var indirectElementIds = created.Select(e => e.Id).ToList();

        using (var transGroup = new TransactionGroup(_doc, _mlm.GetString(MultiLangKey.transactGrSetHostText)))
        {
            transGroup.Start();

            SetHost(created);

            transGroup.Assimilate();
        }

        var failures = _failurePreprocessor.GetFailingIds();
        if (!failures.Any())
        {
            return Create(indirectElementIds);
        }

        var rv = FixCreatedElements(failures);
        // Any result other than Succeed, such as Rollback, is passed back without calling Create.
        if (!rv.Equals(CurbCreationResult.Succeed))
        {
            return rv;
        }

        return Create(indirectElementIds);
    }
}
