/*
 * Posts the doubled-parameters warning only when a static flag set elsewhere reports doubled
 * parameters, wrapping the post in its own transaction.
 */
using Autodesk.Revit.DB;
using FilledRegionMy.Common;
using System;
using FilledRegionMy.MessagesNS.DoubleParametersExistMessageNS;

namespace FilledRegionMy.MessagesNS.MessagePosterNS
{
    public static class MessagePoster
    {
        public static bool Post(Document doc)
        {
            
            bool post = PostDoubleParametersExist(doc);

            return post;
        }

        /// <summary>
        /// for allert condition we need to post msg.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private static bool PostDoubleParametersExist(Document doc)
        {
            // With the flag unset nothing is posted and the result is still true, so true means
            // nothing failed rather than that a message was shown.
            if (!ParametersSetter.AreDoubleParametersWereFound)
            {
                return true;
            }

            using Transaction tx = new Transaction(doc);
            tx.Start("Write a simple message.");

            // Post failure message and popup warns
            DoubleParametersExistMessage.Post(doc);


            tx.Commit();
            // Reports success only if the transaction really reached the Committed status.
            return tx.GetStatus().Equals(TransactionStatus.Committed);
        }
    }
}
