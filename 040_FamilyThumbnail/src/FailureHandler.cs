/*
 * Resolves failures raised while a transaction ends: warnings are deleted, the elements named by
 * the remaining failures are deleted, and the commit is retried when any were named.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace FamilyThumbnail; // the thumbnail tool's own failure handler: 105 holds another global FailureHandler

internal static class FailureHandler
{
    public static void OnFailuresProcessing(object sender, FailuresProcessingEventArgs args)
    {
        FailuresAccessor fa = args.GetFailuresAccessor();

        // 获取失败消息
        List<FailureMessageAccessor> fma = fa.GetFailureMessages().ToList();

        fa.DeleteAllWarnings();
        // Read again because deleting the warnings leaves only the errors to handle.
        fma = fa.GetFailureMessages().ToList();

        bool HasErrorMessage = false;

        // 获取失败消息涉及的图元，并删除
        foreach (FailureMessageAccessor fmAccessor in fma)
        {
            foreach (ElementId id in fmAccessor.GetFailingElementIds())
            {
                // Set when any remaining message names at least one element.
                HasErrorMessage = true;
            }

            fa.DeleteElements(fmAccessor.GetFailingElementIds().ToList());
        }

        // 提交更改
        if (HasErrorMessage)
        {
            // Asks Revit to retry the commit after the deletions.
            args.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
        }
        else
        {
            args.SetProcessingResult(FailureProcessingResult.Continue);
        }
    }
}
