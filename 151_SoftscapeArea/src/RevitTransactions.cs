/*
 * Keeps one static TransactionGroup and its document, so that several named transactions merge
 * into a single undo step or are undone together. BeginGroup must run first. RunInTransaction does
 * nothing until a group is started, and CommitGroup or RollBackGroup ends the group and clears the
 * state.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using Autodesk.Revit.DB;

internal static class RevitTransactions
{
	private static TransactionGroup transactionGroup;

	private static Document document;

	public static bool IsGroupActive()
	{
		if (transactionGroup != null)
		{
			return transactionGroup.GetStatus() == TransactionStatus.Started;
		}
		return false;
	}

	public static void BeginGroup(Document doc, string name)
	{
		// A second BeginGroup while a group is running is ignored, even when it names another
		// document.
		if (!IsGroupActive())
		{
			document = doc;
			transactionGroup = new TransactionGroup(document, name);
			transactionGroup.Start();
		}
	}

	public static void CommitGroup()
	{
		if (IsGroupActive())
		{
			transactionGroup.Assimilate();
			transactionGroup.Dispose();
			transactionGroup = null;
			document = null;
		}
	}

	public static void RollBackGroup()
	{
		if (IsGroupActive())
		{
			transactionGroup.RollBack();
			transactionGroup.Dispose();
			transactionGroup = null;
			document = null;
		}
	}

	public static void RunInTransaction(Action<Document> action, string name)
	{
		if (!IsGroupActive() || document == null)
		{
			return;
		}
		using Transaction transaction = new Transaction(document, name);
		transaction.Start();
		action?.Invoke(document);
		transaction.Commit();
	}
}
