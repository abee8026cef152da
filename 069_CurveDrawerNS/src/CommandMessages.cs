/*
 * Localized item whose id is parsed from a looked-up resource string and whose name and
 * description are translated message keys.
 */
#region Namespaces

using System;
using CurveDrawerNS.Entities.MultilangManagerNS;

#endregion

internal sealed class CommandMessages : LocalizedItemBase
{
   public CommandMessages()
   {
      itemId = new Guid(ResourceLookup.GetString(-1351945272));
      displayName = localizer.Translate(MultiLangKey.MsgLinesMustBeClosedLoops);
      description = localizer.Translate(MultiLangKey.MsgQuitSketching);
   }
}
