/*
 * Posts InternalMessage values for a Document. Init takes the document, RegisterMessages takes no
 * arguments and Post takes one InternalMessage. SetNotModalMessages is overloaded for a
 * Transaction or a TransactionGroup.
 */
using Autodesk.Revit.DB;

using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS
{
    internal interface IMessagePoster
    {
        void Init(Document doc);
        void RegisterMessages();
        void Post(InternalMessage internalMessage);
        /// <summary>
        /// The two overloads accept a single Transaction or a whole TransactionGroup; the compiler
        /// picks one by the argument's static type.
        /// </summary>
        void SetNotModalMessages(Transaction trans);
        void SetNotModalMessages(TransactionGroup transGroup);
    }
}
