/*
 * Copies each CurveSequence and builds one text that joins their descriptions with a separator
 * read from resources.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed partial class JoinedItemList
{
    public List<CurveSequence> Items = new List<CurveSequence>();
    public string JoinedText = string.Empty;

    public JoinedItemList(IList<CurveSequence> x)
    {
        Items = x.Select(item => CopyItem(item)).ToList();
        // This uses the copied Items, so an empty input gives an empty JoinedText.
        JoinedText = string.Join(ResourceDecoder.GetString(-359532348), Items.Select(item => DescribeItem(item)));
    }
}
