/*
 * Gathers six separately stored pieces of per-document state into one DocumentData and writes them
 * back again. Reading asks each injected accessor for its part of the given Document and hands
 * each result to DocumentData. Writing takes each part back out of a DocumentData and passes it to
 * the same accessor's two-argument overload. Both directions visit the parts in the same order,
 * from the operation config through to the placement options. The class keeps no state of its own
 * beyond the six accessors fixed in the constructor.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class DocumentDataAccessor : ISecondaryAccessor
{
	public DocumentDataAccessor(IQueryAccessor queryAccessor, IStateStore stateStore, IUnitAccessor unitAccessor, IDocumentStorage documentStorage, IPayloadAccessor payloadAccessor, IOptionAccessor optionAccessor)
	{
		this.documentStorage = documentStorage;
		this.payloadAccessor = payloadAccessor;
		this.optionAccessor = optionAccessor;
		this.queryAccessor = queryAccessor;
		this.stateStore = stateStore;
		this.unitAccessor = unitAccessor;
	}

	/// <summary>
	/// Builds a new DocumentData on every call, so nothing read earlier is reused. Each part goes
	/// to the bri overload that matches its type, so the six calls differ only by argument type.
	/// </summary>
	public DocumentData AccessSecondary(Document i)
	{
		DocumentData documentData = new DocumentData();
		documentData.bri(this.GetOperationConfig(i));
		documentData.bri(this.GetElevationSettings(i));
		documentData.bri(this.GetElevationSetting(i));
		documentData.bri(this.GetAddLinesOptions(i));
		documentData.bri(this.GetPayload(i));
		documentData.bri(this.GetPlacementOptions(i));
		return documentData;
	}

	private PlacementOptions GetPlacementOptions(Document i)
	{
		return this.optionAccessor.AccessOptions(i);
	}

	private PayloadData GetPayload(Document i)
	{
		return this.payloadAccessor.AccessPayload(i);
	}

	private AddLinesOptions GetAddLinesOptions(Document i)
	{
		return this.documentStorage.StorageData(i);
	}

	private ElevationSetting GetElevationSetting(Document i)
	{
		return this.unitAccessor.AccessUnits(i);
	}

	private ElevationSettings GetElevationSettings(Document i)
	{
		return this.stateStore.__ne271e1e7828aeca54cceb1de(i);
	}

	private OperationConfig GetOperationConfig(Document i)
	{
		return this.queryAccessor.__n8627b226174ddea0c8468141(i);
	}

	/// <summary>
	/// Counterpart of the reading overload. Each Save step pulls one part out of x and writes it to
	/// document i through the same accessor that read it, in the same order as the read.
	/// </summary>
	public void AccessSecondary(Document i, DocumentData x)
	{
		this.SaveOperationConfig(i, x);
		this.SaveElevationSettings(i, x);
		this.SaveElevationSetting(i, x);
		this.SaveAddLinesOptions(i, x);
		this.SavePayload(i, x);
		this.SavePlacementOptions(i, x);
	}

	private void SavePlacementOptions(Document i, DocumentData x)
	{
		this.optionAccessor.AccessOptions(i, x.eph());
	}

	private void SavePayload(Document i, DocumentData x)
	{
		this.payloadAccessor.AccessPayload(i, x.epg());
	}

	private void SaveAddLinesOptions(Document i, DocumentData x)
	{
		this.documentStorage.StorageData(i, x.epf());
	}

	private void SaveElevationSetting(Document i, DocumentData x)
	{
		this.unitAccessor.AccessUnits(i, x.epe());
	}

	private void SaveElevationSettings(Document i, DocumentData x)
	{
		this.stateStore.__ne271e1e7828aeca54cceb1de(i, x.epd());
	}

	private void SaveOperationConfig(Document i, DocumentData x)
	{
		this.queryAccessor.__n8627b226174ddea0c8468141(i, x.bri());
	}

	private readonly IDocumentStorage documentStorage;

	private readonly IPayloadAccessor payloadAccessor;

	private readonly IOptionAccessor optionAccessor;

	private readonly IQueryAccessor queryAccessor;

	private readonly IStateStore stateStore;

	private readonly IUnitAccessor unitAccessor;
}
