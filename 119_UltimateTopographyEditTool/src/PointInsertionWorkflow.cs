/*
 * Lets the user pick two points, the first on a topography element and the second on an element
 * through a point filter, and returns them. InsertPoints stores the application, UI document and
 * document for this run and subscribes to view activation. Each pick runs inside a transaction
 * that is always rolled back. The options UI is hidden during a pick, and the view is saved before
 * the rollback and restored after it. Whatever the outcome, InsertPoints finally resets the
 * geometry factories in a committed transaction, resets the options, resets the point selector and
 * unsubscribes.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InsertLineFamilyNS.FamilyInserterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class PointInsertionWorkflow : IFamilyInserter
{
	private readonly ISelectionFilterFactory m_SelectionFilterFactory;
	private readonly IPointSelector m_PointSelector;
	private readonly IGeometryOperations m_GeometryOperations;
	private readonly IToolCommandHandler m_CommandHandler;
	private readonly ILocalizer m_Localizer;
	private readonly IInitializer2 m_Initializer;
	private readonly IViewNavigator m_ViewNavigator;
	private readonly IOptionsHolder m_OptionsHolder;
	private readonly IToolContext m_ToolContext;
	/// <summary>
	/// These three fields are set by Initialize at the start of each InsertPoints call. All later
	/// steps read them.
	/// </summary>
	private UIDocument m_UIDocument;
	private Document m_Document;
	private UIApplication m_UIApplication;
	public PointInsertionWorkflow(ISelectionFilterFactory selectionFilterFactory, IPointSelector pointSelector, IGeometryOperations geometryOperations,
		IToolCommandHandler commandHandler, ILocalizer localizer, IInitializer2 initializer, IViewNavigator viewNavigator,
		IOptionsHolder optionsHolder, IToolContext toolContext)
	{
		m_SelectionFilterFactory = selectionFilterFactory;
		m_PointSelector = pointSelector;
		m_GeometryOperations = geometryOperations;
		m_CommandHandler = commandHandler;
		m_Localizer = localizer;
		m_Initializer = initializer;
		m_ViewNavigator = viewNavigator;
		m_OptionsHolder = optionsHolder;
		m_ToolContext = toolContext;
	}
	/// <summary>
	/// Returns exactly two points, or an empty list when either pick is cancelled or any step
	/// throws.
	/// </summary>
	public IList<XYZ> InsertPoints(UIApplication uiApplication)
	{
		try
		{
			Initialize(uiApplication);
			SubscribeViewActivated();
			return PickPoints();
		}
		catch
		{
			return new List<XYZ>();
		}
		finally
		{
			// The cleanup runs in the same order on success, on cancellation and on error.
			ResetGeometry();
			ResetPointSelector();
			UnsubscribeViewActivated();
		}
	}
	private void UnsubscribeViewActivated()
	{
		m_UIApplication.ViewActivated -= OnViewActivated;
	}
	private void SubscribeViewActivated()
	{
		m_UIApplication.ViewActivated += OnViewActivated;
	}
	/// <summary>
	/// While picking, activating another view makes the command handler run.
	/// </summary>
	private void OnViewActivated(object sender, ViewActivatedEventArgs e)
	{
		m_CommandHandler.RunWithoutContext();
	}
	private void ResetPointSelector()
	{
		m_PointSelector.Reset();
	}
	private void ResetGeometry()
	{
		// The factory reset runs in its own committed transaction, so its document changes are
		// kept.
		using (Transaction transaction = new Transaction(m_Document))
		{
			transaction.Start(StringResolver.Lookup2(-1193623422));
			m_GeometryOperations.ResetAllFactories();
			transaction.Commit();
		}
		m_OptionsHolder.ResetOptions();
	}
	private IList<XYZ> PickPoints()
	{
		XYZ firstPoint = PickFirstPoint();
		if (firstPoint == null)
		{
			m_OptionsHolder.ResetOptions();
			return new List<XYZ>();
		}
		// The elevation of the first point goes to the geometry operations before the second pick
		// starts.
		m_GeometryOperations.OnIdle(firstPoint.Z);
		m_OptionsHolder.ResetOptions();
		// Options are reset after the first pick whether or not the second pick succeeds.
		XYZ secondPoint = PickSecondPoint(firstPoint);
		if (secondPoint == null)
		{
			m_OptionsHolder.ResetOptions();
			return new List<XYZ>();
		}
		return new List<XYZ> { firstPoint, secondPoint };
	}
	private void Initialize(UIApplication uiApplication)
	{
		m_UIDocument = uiApplication.ActiveUIDocument;
		m_Document = uiApplication.ActiveUIDocument.Document;
		m_UIApplication = uiApplication;
		m_GeometryOperations.Initialize(uiApplication);
	}
	private XYZ PickFirstPoint()
	{
		// This transaction only frames the pick. It is rolled back in finally, so nothing done
		// inside it persists.
		using (Transaction transaction = new Transaction(m_Document))
		{
			m_OptionsHolder.SetHidden(true);
			transaction.Start(StringResolver.Lookup2(-1193621655));
			try
			{
				FilterSettings filterSettings = new FilterSettings();
				// Tracking starts with filter settings that are switched off.
				filterSettings.SetEnabled(false);
				m_Initializer.StartTracking(m_UIApplication, filterSettings);
				// PickObject throws when the user cancels, and the catch turns that into null.
				return m_UIDocument.Selection.PickObject(ObjectType.Element,
					m_SelectionFilterFactory.CreateTopographyFilter(),
					m_Localizer.Translate2(MultiLangKey.SlFirstTopoSurfPoint)).GlobalPoint;
			}
			catch
			{
				return null;
			}
			finally
			{
				m_Initializer.Stop();
				// The view is saved before the rollback and restored after it, so the view left by
				// the pick is put back once the rollback has run.
				m_ViewNavigator.Save(m_UIDocument);
				transaction.RollBack();
				m_ViewNavigator.Restore();
				m_OptionsHolder.SetHidden(false);
				m_OptionsHolder.SaveOptions();
			}
		}
	}
	private XYZ PickSecondPoint(XYZ firstPoint)
	{
		// The transaction is created without using, so it is disposed explicitly in finally, after
		// the rollback and the view restore.
		Transaction transaction = new Transaction(m_Document);
		m_OptionsHolder.SetHidden(true);
		transaction.Start(StringResolver.Lookup2(-1193621643));
		try
		{
			// The first point is set as the selector's start point before the point filter that
			// wraps the selector is created.
			m_PointSelector.SetStartPoint(m_UIApplication, firstPoint);
			// Tracking starts only in InsertMidPoints mode, but Stop is called in finally in every
			// mode.
			if (m_ToolContext.MainMode.Equals(MainMode.InsertMidPoints))
			{
				FilterSettings filterSettings = new FilterSettings();
				filterSettings.SetEnabled(false);
				m_Initializer.StartTracking(m_UIApplication, filterSettings);
			}
			return m_UIDocument.Selection.PickObject(ObjectType.PointOnElement,
				m_SelectionFilterFactory.CreatePointFilter(m_PointSelector, m_Document),
				m_Localizer.Translate2(MultiLangKey.SlSecondTopoSurfPoint)).GlobalPoint;
		}
		catch
		{
			return null;
		}
		finally
		{
			m_Initializer.Stop();
			m_ViewNavigator.Save(m_UIDocument);
			transaction.RollBack();
			m_ViewNavigator.Restore();
			transaction.Dispose();
			m_OptionsHolder.SetHidden(false);
			m_OptionsHolder.SaveOptions();
		}
	}
}
