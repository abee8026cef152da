/*
 * Wraps a Revit Transaction so callers can run the same Start and Commit sequence with or without
 * a real transaction, chosen once in the constructor.
 */
using Autodesk.Revit.DB;
using SD = System.Diagnostics;
using ARDB = Autodesk.Revit.DB;

public class VTransaction
{
    private readonly bool m_use_transaction;
    private readonly Document m_doc;
    private readonly string m_name;
    private readonly Transaction m_transaction;

    public VTransaction(Document doc, string name, bool useTransaction = true)
    {
        m_doc = doc;
        m_name = name;
        m_use_transaction = useTransaction;

        // When useTransaction is false, no Transaction is created and both Start and Commit do
        // nothing.
        if (useTransaction)
        {
            m_transaction = new Transaction(doc, name);
        }
    }

    public void Start()
    {
        if (m_use_transaction)
        {
            m_transaction.Start();
        }
    }

    public void Commit()
    {
        if (m_use_transaction)
        {
            m_transaction.Commit();
        }
    }
}
