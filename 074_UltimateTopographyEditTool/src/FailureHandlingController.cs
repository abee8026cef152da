/*
 * Runs document initializers inside a Revit transaction whose failures are not forced into a modal
 * dialog. The Document overload must be called first to store the target. The parameterless
 * overload must run before the CommandContext overload, because it builds the initializer table
 * that the latter looks up.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class FailureHandlingController : ITransactionHandler
{
	public FailureHandlingController()
	{
	}

	public void ManageTransaction(Document i)
	{
		this.document = i;
	}

	public void ManageTransaction()
	{
		this.initializers = this.CreateInitializers();
		foreach (KeyValuePair<CommandContext, IDocumentInitializer> keyValuePair in this.initializers)
		{
			keyValuePair.Value.InitializeDocument();
		}
	}

	private Dictionary<CommandContext, IDocumentInitializer> CreateInitializers()
	{
		return new Dictionary<CommandContext, IDocumentInitializer>
		{
			{
				default(CommandContext),
				new FailureReporter()
			}
		};
	}

	/// <summary>
	/// Only the default CommandContext has an entry, so any other value makes the dictionary lookup
	/// throw KeyNotFoundException. The failure options are applied before Start so that they govern
	/// this transaction.
	/// </summary>
	public void ManageTransaction(CommandContext i)
	{
		using (Transaction transaction = new Transaction(this.document))
		{
			this.ManageTransaction(transaction);
			transaction.Start(ResourceCache.bhv(2099175746));
			this.initializers[i].InitializeDocument(this.document);
			transaction.Commit();
		}
	}

	public void ManageTransaction(Transaction i)
	{
		FailureHandlingOptions failureHandlingOptions = i.GetFailureHandlingOptions();
		failureHandlingOptions.SetForcedModalHandling(false);
		i.SetFailureHandlingOptions(failureHandlingOptions);
	}

	public void ManageTransaction(TransactionGroup i)
	{
		i.IsFailureHandlingForcedModal = false;
	}

	private Document document;

	private Dictionary<CommandContext, IDocumentInitializer> initializers;
}
