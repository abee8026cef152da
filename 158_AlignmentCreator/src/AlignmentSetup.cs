/*
 * Prepares a Revit document and the add-in's shared static state for an alignment-editing session.
 * Initialize stores the document, saves and then forces the thin-lines setting, resets the
 * undo/redo state stacks and the preview and UI flags, creates the external events and removes
 * duplicate cached cross profiles, then calls SetupDocument. SetupDocument reads a highlight color
 * inside a transaction that it rolls back. It then uses one committed transaction to unhide three
 * categories in the active view, delete unused helper direct shape types, create line styles and
 * materials, and apply halftone in open views. Each helper opens its own transaction only when the
 * document is not already modifiable, so inside SetupDocument it joins the outer transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using AlignmentCreator.Common.States;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.States.DrawerStates;
using AlignmentCreator.Common.States.AlignmentStates;
using AlignmentCreator.Common.Handers;

internal static class AlignmentSetup
{
	/// <summary>
	/// Category that owns every line-style subcategory made by CreateLineStyle and the direct shape
	/// types cleaned up by DeleteUnusedDirectShapes; SetupDocument also unhides it in the active
	/// view.
	/// </summary>
	private const BuiltInCategory HelperCategory = (BuiltInCategory)(-2001012);

	/// <summary>
	/// Document passed to the last Initialize call; every later call in the session works against
	/// it.
	/// </summary>
	public static Document Document;

	public static Units Units;

	public static clOldConnector Connector;

	/// <summary>
	/// First fill pattern in the document with a solid fill, or null if there is none;
	/// CreateMaterial reads its Id, so Initialize must set it before SetupDocument runs.
	/// </summary>
	public static FillPatternElement DrawingFillPattern;

	/// <summary>
	/// Each line-style tuple keeps the color next to the GraphicsStyle made from it, so the color
	/// is still there when CreateLineStyle returned null for the style.
	/// </summary>
	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> GrayLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> OrangeRedLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> MagentaWideLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> GreenLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> RedLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> OrangeLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> BlueLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> BlackLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> BlackFineLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> LightGrayLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> RedWideLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> BlackWideLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> MagentaLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> LimeLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> DarkRedLineStyle;

	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> SilverLineStyle;

	/// <summary>
	/// Holds an invalid color together with an existing projection style found by name, or with
	/// null when no style matches.
	/// </summary>
	public static ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle> FallbackLineStyle;

	public static string StatusTextPrimary = string.Empty;

	public static string StatusTextSecondary = string.Empty;

	/// <summary>
	/// Request last stored through SetExternalEventRequest; it starts as Accepted and Initialize
	/// does not reset it.
	/// </summary>
	private static ExternalEventRequest externalEventRequest = ExternalEventRequest.Accepted;

	public static Autodesk.Revit.DB.Color OrangeRedColor = new Autodesk.Revit.DB.Color(255, 70, 0);

	public static Autodesk.Revit.DB.Color RedColor = new Autodesk.Revit.DB.Color(255, 0, 0);

	public static Autodesk.Revit.DB.Color CyanColor = new Autodesk.Revit.DB.Color(0, 255, 255);

	public static Autodesk.Revit.DB.Color MagentaColor = new Autodesk.Revit.DB.Color(255, 0, 255);

	public static Autodesk.Revit.DB.Color GrayColor = new Autodesk.Revit.DB.Color(185, 185, 185);

	public static Autodesk.Revit.DB.Color PinkColor = new Autodesk.Revit.DB.Color(255, 0, 255);

	/// <summary>
	/// Default only: SetupDocument replaces it with the interface manager's highlight color when
	/// one is returned, before BlueLineStyle and the blue material are created from it.
	/// </summary>
	public static Autodesk.Revit.DB.Color BlueColor = new Autodesk.Revit.DB.Color(0, 59, 189);

	public static Autodesk.Revit.DB.Color GreenColor = new Autodesk.Revit.DB.Color(0, 255, 0);

	public static Autodesk.Revit.DB.Color BrightRedColor = new Autodesk.Revit.DB.Color(255, 0, 0);

	public static Autodesk.Revit.DB.Color OrangeColor = new Autodesk.Revit.DB.Color(255, 165, 0);

	public static Autodesk.Revit.DB.Color BlackColor = new Autodesk.Revit.DB.Color(0, 0, 0);

	public static Autodesk.Revit.DB.Color NearBlackColor = new Autodesk.Revit.DB.Color(0, 0, 0);

	public static Autodesk.Revit.DB.Color LightGrayColor = new Autodesk.Revit.DB.Color(200, 200, 200);

	public static Autodesk.Revit.DB.Color CrimsonColor = new Autodesk.Revit.DB.Color(255, 0, 0);

	public static Autodesk.Revit.DB.Color DarkBlackColor = new Autodesk.Revit.DB.Color(0, 0, 0);

	public static Autodesk.Revit.DB.Color VioletColor = new Autodesk.Revit.DB.Color(255, 0, 255);

	public static Autodesk.Revit.DB.Color LimeColor = new Autodesk.Revit.DB.Color(48, 203, 0);

	public static Autodesk.Revit.DB.Color DarkRedColor = new Autodesk.Revit.DB.Color(156, 21, 21);

	public static Autodesk.Revit.DB.Color SpareBlackColor = new Autodesk.Revit.DB.Color(0, 0, 0);

	public static Autodesk.Revit.DB.Color MidGrayColor = new Autodesk.Revit.DB.Color(128, 128, 128);

	public static Autodesk.Revit.DB.Color PaleGrayColor = new Autodesk.Revit.DB.Color(230, 230, 230);

	/// <summary>
	/// Display name paired with a created material; CreateMaterials rebuilds the list on each setup
	/// and keeps only entries whose material is not null.
	/// </summary>
	public static List<ValueTuple<string, Autodesk.Revit.DB.Material>> NamedMaterials = new List<ValueTuple<string, Autodesk.Revit.DB.Material>>();

	/// <summary>
	/// Fallback used when the application's version string does not parse as an integer.
	/// </summary>
	public static int RevitVersionNumber = 2023;

	public static string PendingMessage = string.Empty;

	public static string MainTransactionName = ResourceStrings.rg(102798404);

	/// <summary>
	/// Thin-lines setting as it was before Initialize forced it on; RestoreThinLines writes it
	/// back.
	/// </summary>
	public static bool ThinLinesWereEnabled = false;

	public static ExternalEventRequest GetExternalEventRequest()
	{
		ExternalEventRequest result = externalEventRequest;
		return result;
	}

	/// <summary>
	/// Besides storing the request, this moves focus to the Revit window and disables the add-in
	/// window when one exists.
	/// </summary>
	public static void SetExternalEventRequest(ExternalEventRequest value)
	{
		externalEventRequest = value;
		WindowTools.SetFocusToRevit();
		UIControlHandler.Window?.Disable();
	}

	public static void RestoreThinLines()
	{
		ThinLinesOptions.AreThinLinesEnabled = ThinLinesWereEnabled;
	}

	/// <summary>
	/// Must run before any other member here is used, because it sets Document, Units, Connector,
	/// DrawingFillPattern and the styles that the rest of the add-in reads.
	/// </summary>
	public static void Initialize(Document doc)
	{
		// The current setting is saved before it is changed, so RestoreThinLines can put back what
		// the user had.
		ThinLinesWereEnabled = ThinLinesOptions.AreThinLinesEnabled;
		ThinLinesOptions.AreThinLinesEnabled = true;
		StatusTextPrimary = AlignmentCreator.Localizer.GetLocalizedText(ResourceStrings.rg(102798378));
		StatusTextSecondary = AlignmentCreator.Localizer.GetLocalizedText(ResourceStrings.rg(102798389));
		Document = doc;
		try
		{
			// A failed parse is swallowed, so RevitVersionNumber keeps its previous value (2023 on
			// a first run).
			RevitVersionNumber = int.Parse(doc.Application.VersionNumber);
		}
		catch
		{
		}
		PendingMessage = string.Empty;
		Units = doc.GetUnits();
		Connector = new clOldConnector(doc);
		// Each session starts with empty undo/redo stacks and no active or initial state, for both
		// the alignment manager and the drawer manager, so states from an earlier document are not
		// carried over.
		AlignmentStatesManager.UndoStates = new Stack<State>();
		AlignmentStatesManager.RedoStates = new Stack<State>();
		AlignmentStatesManager.ActiveState = null;
		AlignmentStatesManager.InitialState = null;
		DrawerStatesManager.UndoStates = new Stack<State>();
		DrawerStatesManager.RedoStates = new Stack<State>();
		DrawerStatesManager.ActiveState = null;
		DrawerStatesManager.InitialState = null;
		PreviewShapes.IsPreviewing = false;
		UIControlHandler.IsInitializated = false;
		UIControlHandler.IsClosing = false;
		UIControlHandler.EscSentProgrammatically = false;
		ViewInfoRegistry.ViewInfos = new List<ViewInfo>();
		// Gets the first solid-fill pattern. It is looked up before SetupDocument, because
		// CreateMaterial gives the materials this pattern for both surface patterns.
		DrawingFillPattern = (from fillPatternElement in new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>()
							  where fillPatternElement.GetFillPattern().IsSolidFill
							  select fillPatternElement).FirstOrDefault();
		UIControlHandler.Instance = ExternalEvent.Create(new UIControlHandler(doc));
		FinishExternalEventHander.Instance = ExternalEvent.Create(new FinishExternalEventHander(doc));
		RollbackTransactionsHandler.Instance = ExternalEvent.Create(new RollbackTransactionsHandler(doc));
		try
		{
			// Keeps the cache across sessions but drops entries with a null FamilySymbol and keeps
			// only the first entry for each symbol Id; for example two entries for symbol 12 and
			// one for symbol 15 become one each. Any exception resets the cache to an empty list.
			CrossProfileFactory.CachedProfiles = (from x in CrossProfileFactory.CachedProfiles
												  where x.Item1 != null
												  group x by x.Item1.Id into profileGroup
												  select profileGroup.First<(FamilySymbol, CrossProfile)>()).ToList<(FamilySymbol, CrossProfile)>();
		}
		catch
		{
			CrossProfileFactory.CachedProfiles = new List<(FamilySymbol, CrossProfile)>();
		}
		SetupDocument(doc, MainTransactionName);
	}

	/// <summary>
	/// Runs two transactions in order. The first exists only so that the interface manager can be
	/// initialized and its highlight color read, and it is always rolled back. The second uses
	/// transname and holds all lasting changes.
	/// </summary>
	private static void SetupDocument(Document doc, string transname)
	{
		UIDocument uidocument = new UIDocument(doc);
		Transaction transaction = new Transaction(doc);
		transaction.Start(ResourceStrings.rg(102798340));
		try
		{
			IInterfaceManager interfaceManager = UltimateTopographyEditTool.IoC.IoCContainer.InterfaceManager;
			if (interfaceManager != null)
			{
				interfaceManager.Init(uidocument.Application, ElementId.InvalidElementId);
			}
			Autodesk.Revit.DB.Color color;
			if (interfaceManager != null)
			{
				color = interfaceManager.GetHighlightColor();
			}
			else
			{
				color = null;
			}
			// The color is kept in memory after the rollback; when the manager is missing, throws
			// or returns null, the default blue is restored.
			BlueColor = color ?? new Autodesk.Revit.DB.Color(0, 59, 189);
		}
		catch (Exception)
		{
		}
		if (transaction.HasStarted())
		{
			transaction.RollBack();
		}
		transaction = new Transaction(doc);
		transaction.Start(transname);
		// Each category is unhidden on its own, and a failure (for example a missing category or
		// no active view) skips just that category.
		List<BuiltInCategory> list = new List<BuiltInCategory>
		{
			BuiltInCategory.OST_GenericModel,
			HelperCategory,
			BuiltInCategory.OST_Topography
		};
		foreach (BuiltInCategory builtInCategory in list)
		{
			try
			{
				Category category = Category.GetCategory(doc, builtInCategory);
				uidocument.ActiveGraphicalView.SetCategoryHidden(category.Id, false);
			}
			catch
			{
			}
		}
		// These run inside the open transaction, so each helper skips starting its own;
		// CreateStylesAndMaterials has to come after the highlight color is read, because the blue
		// style and material use BlueColor.
		DeleteUnusedDirectShapes(doc);
		CreateStylesAndMaterials(doc);
		ApplyHalftoneToViews(doc);
		transaction.Commit();
	}

	private static void CreateStylesAndMaterials(Document doc)
	{
		CreateLineStyles(doc);
		CreateMaterials(doc);
	}

	/// <summary>
	/// Every call creates a new set of subcategories, because CreateLineStyle appends a fresh GUID
	/// to each name. The two wide styles use line weight 8, MagentaWideLineStyle uses 2 and all
	/// others use 1.
	/// </summary>
	private static void CreateLineStyles(Document doc)
	{
		Transaction transaction = new Transaction(doc);
		if (!doc.IsModifiable)
		{
			transaction.Start(ResourceStrings.rg(102798828));
		}
		OrangeRedLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(OrangeRedColor, CreateLineStyle(doc, OrangeRedColor, 1, null));
		GrayLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(GrayColor, CreateLineStyle(doc, GrayColor, 1, null));
		MagentaWideLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(PinkColor, CreateLineStyle(doc, PinkColor, 2, null));
		RedLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(BrightRedColor, CreateLineStyle(doc, BrightRedColor, 1, null));
		GreenLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(GreenColor, CreateLineStyle(doc, GreenColor, 1, null));
		OrangeLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(OrangeColor, CreateLineStyle(doc, OrangeColor, 1, null));
		BlackLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(BlackColor, CreateLineStyle(doc, BlackColor, 1, null));
		BlueLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(BlueColor, CreateLineStyle(doc, BlueColor, 1, null));
		BlackFineLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(NearBlackColor, CreateLineStyle(doc, NearBlackColor, 1, null));
		LightGrayLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(LightGrayColor, CreateLineStyle(doc, LightGrayColor, 1, null));
		RedWideLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(CrimsonColor, CreateLineStyle(doc, CrimsonColor, 8, null));
		BlackWideLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(DarkBlackColor, CreateLineStyle(doc, DarkBlackColor, 8, null));
		MagentaLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(VioletColor, CreateLineStyle(doc, VioletColor, 1, null));
		LimeLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(LimeColor, CreateLineStyle(doc, LimeColor, 1, null));
		DarkRedLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(DarkRedColor, CreateLineStyle(doc, DarkRedColor, 1, null));
		SilverLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(PaleGrayColor, CreateLineStyle(doc, PaleGrayColor, 1, null));
		FallbackLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(Autodesk.Revit.DB.Color.InvalidColorValue, null);
		try
		{
			// Looks for a projection style whose name is the resource text wrapped in angle
			// brackets; if there is no match, FirstOrDefault leaves the style null.
			FallbackLineStyle = new ValueTuple<Autodesk.Revit.DB.Color, GraphicsStyle>(Autodesk.Revit.DB.Color.InvalidColorValue, (from graphicsStyle in new FilteredElementCollector(doc).WhereElementIsNotElementType().OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>()
																								   where graphicsStyle.GraphicsStyleType == GraphicsStyleType.Projection && graphicsStyle.Name.Equals("<" + ResourceStrings.rg(102798501) + ">")
																								   select graphicsStyle).FirstOrDefault<GraphicsStyle>());
		}
		catch (Exception)
		{
		}
		if (transaction.HasStarted())
		{
			transaction.Commit();
		}
	}

	/// <summary>
	/// Creates a new subcategory under HelperCategory, gives it the color, projection line weight
	/// and line pattern, and returns its projection GraphicsStyle. It returns null if any step
	/// throws.
	/// </summary>
	private static GraphicsStyle CreateLineStyle(Document doc, Autodesk.Revit.DB.Color color, int lineWidth, LinePatternElement linePatternElement)
	{
		Transaction transaction = new Transaction(doc);
		if (!doc.IsModifiable)
		{
			transaction.Start(ResourceStrings.rg(102798836));
		}
		GraphicsStyle result = null;
		try
		{
			Category category = Category.GetCategory(doc, HelperCategory);
			// The GUID suffix makes each subcategory name unique, so repeated calls never clash
			// with an existing subcategory.
			Category category2 = doc.Settings.Categories.NewSubcategory(category, ResourceStrings.rg(102798813) + Guid.NewGuid().ToString());
			category2.LineColor = color;
			category2.SetLineWeight(lineWidth, GraphicsStyleType.Projection);
			ElementId id = LinePatternElement.GetSolidPatternId();
			// A null or no-longer-valid pattern element makes the flag false, so the solid pattern
			// is kept; every call in this class passes null.
			bool? flag = linePatternElement?.IsValidObject;
			bool valueOrDefault = flag.GetValueOrDefault();
			if (valueOrDefault)
			{
				id = linePatternElement.Id;
			}
			category2.SetLinePatternId(id, GraphicsStyleType.Projection);
			result = category2.GetGraphicsStyle(GraphicsStyleType.Projection);
		}
		catch (Exception)
		{
		}
		if (transaction.HasStarted())
		{
			transaction.Commit();
		}
		return result;
	}

	/// <summary>
	/// If an Add throws, the later materials are skipped; the filter below then drops entries whose
	/// material is null, so callers only see materials that were created.
	/// </summary>
	private static void CreateMaterials(Document doc)
	{
		Transaction transaction = new Transaction(doc);
		if (!doc.IsModifiable)
		{
			transaction.Start(ResourceStrings.rg(102798759));
		}
		NamedMaterials.Clear();
		try
		{
			NamedMaterials.Add(new ValueTuple<string, Autodesk.Revit.DB.Material>(ResourceStrings.rg(102798733), CreateMaterial(doc, new Autodesk.Revit.DB.Color(byte.MaxValue, 0, 0), 0)));
			NamedMaterials.Add(new ValueTuple<string, Autodesk.Revit.DB.Material>(ResourceStrings.rg(102798751), CreateMaterial(doc, new Autodesk.Revit.DB.Color(0, byte.MaxValue, 0), 0)));
			NamedMaterials.Add(new ValueTuple<string, Autodesk.Revit.DB.Material>(ResourceStrings.rg(102798699), CreateMaterial(doc, new Autodesk.Revit.DB.Color(0, 0, byte.MaxValue), 0)));
			// The gray material is the only one that is partly transparent (80); the others are
			// opaque.
			NamedMaterials.Add(new ValueTuple<string, Autodesk.Revit.DB.Material>(ResourceStrings.rg(102798708), CreateMaterial(doc, MidGrayColor, 80)));
			NamedMaterials.Add(new ValueTuple<string, Autodesk.Revit.DB.Material>(ResourceStrings.rg(102798677), CreateMaterial(doc, BlueColor, 0)));
		}
		catch
		{
		}
		NamedMaterials = NamedMaterials.Where((ValueTuple<string, Autodesk.Revit.DB.Material> x) => x.Item2 != null).ToList<ValueTuple<string, Autodesk.Revit.DB.Material>>();
		if (transaction.HasStarted())
		{
			transaction.Commit();
		}
	}

	/// <summary>
	/// Names the material with a resource prefix plus a GUID, and adds a second GUID if the name is
	/// not valid. Color, transparency, full smoothness and the solid fill pattern are set on both
	/// surface patterns.
	/// </summary>
	private static Autodesk.Revit.DB.Material CreateMaterial(Document doc, Autodesk.Revit.DB.Color color, int transparency)
	{
		Autodesk.Revit.DB.Material result = null;
		string text = ResourceStrings.rg(102798653) + Guid.NewGuid().ToString();
		if (!NamingUtils.IsValidName(text))
		{
			text += Guid.NewGuid().ToString();
		}
		Transaction transaction = new Transaction(doc);
		if (!doc.IsModifiable)
		{
			transaction.Start(ResourceStrings.rg(102798607));
		}
		try
		{
			result = (doc.GetElement(Autodesk.Revit.DB.Material.Create(doc, text)) as Autodesk.Revit.DB.Material);
			result.Color = color;
			result.Transparency = transparency;
			result.Smoothness = 100;
			// If DrawingFillPattern is null this throws and the catch stops here, so the material
			// is returned with its color, transparency and smoothness set but without surface
			// patterns.
			result.SurfaceBackgroundPatternId = DrawingFillPattern.Id;
			result.SurfaceForegroundPatternId = DrawingFillPattern.Id;
			result.SurfaceBackgroundPatternColor = color;
			result.SurfaceForegroundPatternColor = color;
		}
		catch
		{
		}
		if (transaction.HasStarted())
		{
			transaction.Commit();
		}
		return result;
	}

	/// <summary>
	/// Finds the direct shape types in HelperCategory whose category name matches the resource
	/// text, keeps those that no DirectShape instance uses, and deletes them all in one call. Any
	/// exception ends the cleanup.
	/// </summary>
	public static void DeleteUnusedDirectShapes(Document doc)
	{
		try
		{
			Category category = Category.GetCategory(doc, HelperCategory);
			List<DirectShapeType> list = (from x in new FilteredElementCollector(doc).OfClass(typeof(DirectShapeType)).Cast<DirectShapeType>()
										  where x.Category != null && x.Category.Id == category.Id && x.Category.Name == ResourceStrings.rg(102798501)
										  select x).ToList<DirectShapeType>();
			List<DirectShapeType> list2 = new List<DirectShapeType>();
			foreach (DirectShapeType directShapeType in list)
			{
				// Scans every DirectShape in the document for each type, so the work grows with
				// types times instances.
				List<Element> list3 = (from x in new FilteredElementCollector(doc).OfClass(typeof(DirectShape))
									   where x != null && x.GetTypeId() == directShapeType.Id
									   select x).ToList<Element>();
				if (!CollectionUtilities.AnyItems<Element>(list3))
				{
					list2.Add(directShapeType);
				}
			}
			if (CollectionUtilities.AnyItems<DirectShapeType>(list2))
			{
				Transaction transaction = new Transaction(doc);
				if (!doc.IsModifiable)
				{
					transaction.Start(ResourceStrings.rg(102798618));
				}
				doc.Delete((from x in list2
							select x.Id).ToList<ElementId>());
				if (transaction.HasStarted())
				{
					transaction.Commit();
				}
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// For each open UI view that resolves to a View, goes through the model categories in name
	/// order. A category gets halftone when it can be overridden or is hidden, and its
	/// subcategories are then checked the same way.
	/// </summary>
	public static void ApplyHalftoneToViews(Document doc)
	{
		Transaction transaction = new Transaction(doc);
		if (!doc.IsModifiable)
		{
			transaction.Start(ResourceStrings.rg(102799050));
		}
		IOrderedEnumerable<Category> orderedEnumerable = (from category in doc.Settings.Categories.Cast<Category>()
														  where category.CategoryType == CategoryType.Model
														  select category).OrderBy((Category category) => category.Name);
		foreach (View value in from view in (from uiView in new UIDocument(doc).GetOpenUIViews()
											 select doc.GetElement(uiView.ViewId) as View)
							   where view != null
							   select view)
		{
			foreach (Category category in orderedEnumerable)
			{
				try
				{
					if (value.IsCategoryOverridable(category.Id) || value.GetCategoryHidden(category.Id))
					{
						OverrideGraphicSettings categoryOverrides = value.GetCategoryOverrides(category.Id);
						// SetHalftone returns the settings object, which is assigned back before
						// being applied, so the other existing overrides for the category are
						// kept.
						categoryOverrides = categoryOverrides.SetHalftone(true);
						value.SetCategoryOverrides(category.Id, categoryOverrides);
						foreach (Category category2 in category.SubCategories)
						{
							// A subcategory that fails is skipped on its own, so the other
							// subcategories and categories are still processed.
							try
							{
								if (value.IsCategoryOverridable(category2.Id) || value.GetCategoryHidden(category2.Id))
								{
									OverrideGraphicSettings categoryOverrides2 = value.GetCategoryOverrides(category2.Id);
									categoryOverrides2 = categoryOverrides2.SetHalftone(true);
									value.SetCategoryOverrides(category2.Id, categoryOverrides2);
								}
							}
							catch
							{
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
		if (transaction.HasStarted())
		{
			transaction.Commit();
		}
	}
}
