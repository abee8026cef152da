/*
 * Keeps a table from Messages values to IMessage objects and forwards Post calls to the matching
 * entry. Init builds the table and calls Init on every message in it. Post does nothing until Init
 * has run, and it ignores any message that has no entry; at present the table holds only
 * LinkFileDeleted.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.MessagesManagerNS.MessagesEntities;
using InsertCivilData.Entities.MessagesManagerNS.MessagesEntities.LinkFileDeleteMessageNS;

namespace InsertCivilData.Entities.MessagesManagerNS
{
    internal class MessagesManager : IMessagesManager
    {
        private Dictionary<Messages, IMessage> _dict;

        public MessagesManager()
        {
        }

        /// <summary>
        /// Silently returns when Init has not yet built the table or the message has no handler, so
        /// callers get no error for unknown messages.
        /// </summary>
        public void Post(Document doc, Messages message)
        {
            if (_dict == null)
            {
                return;
            }

            if(!_dict.ContainsKey(message))
            {
                return;
            }

            _dict[message].Post();
        }

        /// <summary>
        /// Expected to run once at application startup, before any Post.
        /// </summary>
        public void Init(UIControlledApplication uiControlledApplication)
        {
            _dict = CreateDict();

            InitMessages();
        }

        private void InitMessages()
        {
            foreach (var msg in _dict)
            {
                msg.Value.Init();
            }
        }

        /// <summary>
        /// New message kinds take effect only after they are added here.
        /// </summary>
        private Dictionary<Messages, IMessage> CreateDict()
        {
            return new Dictionary<Messages, IMessage>()
            {
                { Messages.LinkFileDeleted, new LinkFileDeleteMessage() } 
            };
        }
    }
}
