/*
 * Posts the doubled-parameters warning, in its own transaction, only when ParametersSetter has
 * flagged doubles. Post returns true when nothing needs posting, otherwise whether that
 * transaction reached Committed status.
 */
using Autodesk.Revit.DB;
using FilledRegionMy.Common;

namespace FilledRegionMy.MessagesNS.MessagePosterNS
{
    public static class MessagePoster
    {
        public static bool Post(Document doc)
        {
            //Show wall parameter doubles message
            bool res = ShowDoubleParameterMessage(doc);
            return res;
        }
        
        private static bool ShowDoubleParameterMessage(Document doc)
        {
            // With no doubles flagged the document is left untouched and success is reported.
            if (!ParametersSetter.AreDoubleParametersWereFound) return true;
            
            using (Transaction t = new Transaction(doc))
            {
                t.Start("transactGrObjectOutline");
                DoubleParametersExistMessageNS.DoubleParametersExistMessage.Post(doc);
                t.Commit();
                return t.GetStatus().Equals(TransactionStatus.Committed);
                
            }
        }
    }
}
