/*
 * Copies data from one picked element to a second picked element as a single undoable step. Run
 * asks for the source first, then the target, and stops quietly if either pick returns null.
 * Inside a transaction group, one transaction substitutes data through the data copier using the
 * settings built here. A second transaction moves the target one unit up Z and straight back.
 * Assimilate then merges both transactions into one undo entry.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.StaticClasses.DataCopierProviderNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CopyDataCommand
{
	public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
	{
		// Any exception from Run is shown in a dialog with the message as the instruction and the
		// stack trace as the content; Result.Succeeded is returned either way.
		try
		{
			Run(commandData);
		}
		catch (Exception ex)
		{
			new TaskDialog(StringResolver.Lookup2(-1193634729))
			{
				MainInstruction = ex.Message,
				MainContent = ex.StackTrace
			}.Show();
		}
		return Result.Succeeded;
	}

	private void Run(ExternalCommandData commandData)
	{
		UIDocument activeUIDocument = commandData.Application.ActiveUIDocument;
		Document document = activeUIDocument.Document;
		Element source = PickElement(document, activeUIDocument.Selection);
		if (source == null)
		{
			return;
		}
		Element target = PickElement(document, activeUIDocument.Selection);
		if (target == null)
		{
			return;
		}
		TransactionGroup transactionGroup = new TransactionGroup(document);
		try
		{
			transactionGroup.Start(StringResolver.Lookup2(-1193619539));
			Transaction copyTransaction = new Transaction(document);
			try
			{
				copyTransaction.Start(StringResolver.Lookup2(-1193619539));
				// Settings start empty, and only the flags set below are enabled; the one built-in
				// parameter in the list is excluded from copying.
				CopySettings copySettings = CopySettings.GetEmptyCopySettings();
				copySettings.CopyParameters = true;
				copySettings.CopyOverrideGraphicSettings = true;
				copySettings.CopyTopoToolsStorages = true;
				copySettings.SubstituteDataInStorages = true;
				copySettings.MoveStorages = true;
				copySettings.ParametersNotToCopy = new List<BuiltInParameter> { (BuiltInParameter)(-1114829) };
				DataCopierProvider.GetInstance().SubstituteData(commandData.Application, source, target, copySettings);
				copyTransaction.Commit();
			}
			finally
			{
				((IDisposable)copyTransaction)?.Dispose();
			}
			Transaction moveTransaction = new Transaction(document);
			try
			{
				moveTransaction.Start(StringResolver.Lookup2(-1193628926));
				// The two moves cancel out, so the target ends where it started, but the move is
				// recorded inside the same group.
				ElementTransformUtils.MoveElement(document, target.Id, XYZ.BasisZ);
				ElementTransformUtils.MoveElement(document, target.Id, XYZ.BasisZ.Negate());
				moveTransaction.Commit();
			}
			finally
			{
				((IDisposable)moveTransaction)?.Dispose();
			}
			transactionGroup.Assimilate();
		}
		finally
		{
			((IDisposable)transactionGroup)?.Dispose();
		}
	}

	/// <summary>
	/// Returns null when PickObject throws, as it does when the user cancels the pick, so Run can
	/// stop without error.
	/// </summary>
	private Element PickElement(Document document, Selection selection)
	{
		try
		{
			return document.GetElement(selection.PickObject(ObjectType.Element));
		}
		catch
		{
			return null;
		}
	}
}
