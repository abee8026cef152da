/*
 * Holds a document and a table of warning messages keyed by an internal enum, and posts the chosen
 * warning inside its own short transaction. Init must supply the document and RegisterMessages
 * must build and initialise the table before any Post call, or Post has no document or no table to
 * use.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages.PublicPointsAlignerMessageNS;
using UltimateTopographyEditTool.Entities.PublicAlignerNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS;

internal class MessagePoster : IMessagePoster
{
    private Document _doc;
    /// <summary>
    /// Filled only by RegisterMessages, and Post indexes it directly, so a key not added in
    /// InitDictionary throws KeyNotFoundException.
    /// </summary>
    private Dictionary<InternalMessage, IMessage> _dict;
    
    public void Init(Document doc)
    {
        _doc = doc;
    }

    public void RegisterMessages()
    {
        _dict = InitDictionary();
        foreach (KeyValuePair<InternalMessage,IMessage> el in _dict)
        {
            el.Value.Initialise();
        }
    }
    
    private Dictionary<InternalMessage, IMessage> InitDictionary()
    {
        Dictionary<InternalMessage, IMessage> dict = new Dictionary<InternalMessage, IMessage>
        {
            {InternalMessage.TopoLessThanThreePoints, new TopoLessThanThreePointsMessage()}
        };
        return dict;
    }

    public void Post(InternalMessage internalMessage)
    {
        using var trans = new Autodesk.Revit.DB.Transaction(_doc);
        // The failure handling options are set before Start so the posted warning is processed
        // without forced modal handling.
        SetNotModalMessages(trans);
        trans.Start("CE");
        _dict[internalMessage].Post(_doc);
        trans.Commit();
    }

    public void SetNotModalMessages(Autodesk.Revit.DB.Transaction trans)
    {
        FailureHandlingOptions failOpt = trans.GetFailureHandlingOptions();
        failOpt.SetForcedModalHandling(false);
        trans.SetFailureHandlingOptions(failOpt);
    }

    public void SetNotModalMessages(Autodesk.Revit.DB.TransactionGroup transGroup)
    {
        transGroup.IsFailureHandlingForcedModal = false;
    }
}
