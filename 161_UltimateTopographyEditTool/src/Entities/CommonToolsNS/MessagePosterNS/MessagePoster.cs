/*
 * Maps internal message keys to Revit failure messages and posts them into a document.
 * RegisterMessages builds the map and has each message register its failure definition, so it must
 * run before Post; Init supplies the document that Post writes to. Post opens a transaction with
 * forced modal failure handling turned off, posts the mapped failure and commits, so Revit
 * processes the failure at commit.
 */
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS
{
    internal class MessagePoster:IMessagePoster
    {
        private Document _doc;
        private Dictionary<InternalMessage, IMessage> _dict;

        public void Init(Document doc)
        {
            _doc = doc;
        }

        public void RegisterMessages()
        {
            _dict = InitDictionary();
            foreach (var message in _dict)
            {
                message.Value.Initialise();
            }
        }

        private Dictionary<InternalMessage, IMessage> InitDictionary()
        {
            return new Dictionary<InternalMessage, IMessage>
            {
                {InternalMessage.TopoLessThanThreePoints, new TopoLessThanThreePointsMessage() }
            };
        }

        public void Post(InternalMessage internalMessage)
        {
            using var trans = new Transaction(_doc);
            SetNotModalMessages(trans);
            trans.Start("Post Message");
            // A key missing from the map throws KeyNotFoundException, and calling Post before
            // RegisterMessages throws NullReferenceException.
            _dict[internalMessage].Post(_doc);
            trans.Commit();
        }

        public void SetNotModalMessages(Transaction trans)
        {
            var failureOptions = trans.GetFailureHandlingOptions();
            // Turns off forced modal handling for failures raised in this transaction, before it
            // starts.
            failureOptions.SetForcedModalHandling(false);
            trans.SetFailureHandlingOptions(failureOptions);
        }

        public  void SetNotModalMessages(TransactionGroup transGroup)
        {
            transGroup.IsFailureHandlingForcedModal = false;
        }
    }
}
