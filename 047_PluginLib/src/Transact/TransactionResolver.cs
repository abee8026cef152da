/*
 * Wraps a Revit edit in a Transaction, or in a SubTransaction when the document is already
 * modifiable, and tracks each live wrapper in a static registry keyed by a GUID. Instances come
 * only from the static StartTransaction, which starts the underlying transaction and registers the
 * wrapper with a callback that removes it on Dispose. An unresolved wrapper is committed or rolled
 * back on Dispose according to its chosen action, so a using block finishes the edit by default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;

namespace PluginLib.Transact
{
    public class TransactionResolver : IDisposable
    {
        private readonly Document doc;

        private readonly SubTransaction  subTrans;
        private readonly Transaction     trans;

        private TrAction trAction       = TrAction.Commit;
        private bool     wasResolved    = false;

        private string                  guidId = null;
        private IFailuresPreprocessor   failure;
        private string                  name;
        public Action<string>           Disposed { get; set; }

        /// <summary>
        /// Shared across all documents; HaveOpenTransactionsIn filters it by document.
        /// </summary>
        static private readonly Dictionary<string, TransactionResolver> openedTransaction = new Dictionary<string, TransactionResolver>();

        private TransactionResolver( Document doc, string name, TrAction action = TrAction.Commit)
        {
            trAction = action;
            wasResolved = false;
            this.doc = doc;
            this.name = name + "_INNER_" + doc.Title + "_GUID_" + this.GuidId;
            // A document that is already modifiable has a transaction open, and Revit cannot start
            // another Transaction inside it, so the nested edit uses a SubTransaction.
            if (doc.IsModifiable)
            {
                subTrans = new SubTransaction(doc);
            }
            else
            {
                trans = new Transaction(doc, name);
            }
            StartTransaction();
        }

        public string GuidId
        {
            get
            {
                // Generated once and fixed from construction, because the constructor reads it; it
                // is the registry key.
                if (string.IsNullOrEmpty(guidId))
                {
                    guidId = Guid.NewGuid().ToString();
                }

                return guidId;
            }
        }

        void StartTransaction()
        {
            if (trans != null)
            {
                trans.Start();
            }
            else
            {
                subTrans?.Start();
            }
        }

        bool Contains(Document doc)
        {
            return doc.Equals(this.doc);
        }

        static public bool HaveOpenTransactionsIn(Document doc)
        {
            var r = openedTransaction.Values.Where((x) => x.Contains(doc)).ToList();

            if (r.Count>0)
            {
                return true;
            }
            return false;
        }

        static void AddOpenedTransaction(TransactionResolver tr)
        {
            openedTransaction[tr.GuidId] = tr;
            tr.Disposed = TransactionDisposed;
        }

        /// <summary>
        /// Marks the wrapper resolved so Dispose will not finish it again; passing RollBack rolls
        /// back instead of committing.
        /// </summary>
        public void Commit(TrAction action = TrAction.Commit)
        {
            wasResolved = true;
            if (action == TrAction.Commit)
            {
                if (trans != null)
                {
                    trans.Commit();
                }
                else
                {
                    subTrans?.Commit();
                }
            }
            else
            {
                if (trans != null)
                {
                    trans.RollBack();
                }
                else
                {
                    subTrans?.RollBack();
                }
            }
        }

        /// <summary>
        /// Changes the outcome only if Commit has not already run; after Commit this just disposes.
        /// </summary>
        public void RollBack()
        {
            trAction = TrAction.RollBack;
            this.Dispose();
        }

        public static TransactionResolver StartTransaction(Document doc, string name, TrAction action)
        {
            var r = new TransactionResolver(doc, name, action);
            AddOpenedTransaction(r);

            return r;
        }

        public static void TransactionDisposed(string guid)
        {

            if (openedTransaction.ContainsKey(guid))
            {
                openedTransaction.Remove(guid);
            }
        }

        public static bool HaveOpenTransactions()
        {
            var r = openedTransaction.Count > 0;
            return r;
        }

        public static int TransactionsCount()
        {
            return openedTransaction.Count;
        }

        /// <summary>
        /// Resolution must happen before the underlying transaction is disposed; the Disposed
        /// callback then removes this wrapper from the registry.
        /// </summary>
        public void Dispose()
        {
            if (!wasResolved)
            {
                Commit(trAction);
            }

            subTrans?.Dispose();
            trans?.Dispose();
            Disposed?.Invoke(GuidId);
        }
    }
}
