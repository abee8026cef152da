/*
 * Prepares and launches the import-list UI for a document. Init must run first: it loads
 * translations, stops with a dialog when the project has no levels, collects level-based family
 * types, builds the window, links the two view models to each other and creates the external
 * event. Start then passes that window to a new ImportListController and runs it.
 * CallAfterExecuting lets later code hand back the resulting points.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ImportList.Common;
using ImportList.UI.Views.DataBaseView.ViewModels;
using ImportList.UI.Views.ViewModels;
using ImportList.UI.Views.Windows;

namespace ImportList.Commands
{
	public partial class ImportListStarter
	{
		private Document document;
		private ImportListWindow mainWindow;

		public bool IsStartedFromTopographyTools = false;
		public List<XYZ> Points = new List<XYZ>();

		public ImportListStarter(Document doc, bool isStartedFromTopographyTools = false)
		{
			document = doc;
			IsStartedFromTopographyTools = isStartedFromTopographyTools;
		}

		public void Start()
		{
			ImportListController controller = new ImportListController(document, this, mainWindow);
			controller.Run();
		}

		public bool Init()
		{
			Localizer.LoadTranslationFile();

			FilteredElementCollector levels = new FilteredElementCollector(document).OfClass(typeof(Level));
			if (!levels.Any())
			{
				TaskDialog.Show(
					Localizer.Translate(StringLookup.GetString(98262439)),
					Localizer.Translate(StringLookup.GetString(98262463)));
				return false;
			}

			List<FamilySymbol> symbols = new FilteredElementCollector(document)
				.OfClass(typeof(FamilySymbol))
				.Cast<FamilySymbol>()
				.Where(IsSupportedSymbol)
				.ToList();

			// From the topography tools only the first supported type is offered; with none found
			// the list stays empty.
			if (IsStartedFromTopographyTools && symbols.Any())
			{
				symbols = new List<FamilySymbol> { symbols.FirstOrDefault() };
			}

			mainWindow = new ImportListWindow(new UIDocument(document).Application);
			mainWindow?.CreateFamiliesCombobox(symbols);

			GeneralDatabaseViewModel databaseViewModel = new GeneralDatabaseViewModel(mainWindow, document, symbols, true);
			ImportListViewModel importListViewModel = new ImportListViewModel(document)
			{
				IsStartedFromTopographyTools = IsStartedFromTopographyTools,
				DatabaseViewModel = databaseViewModel,
				BlockLocateObjects = !symbols.Any()
			};
			importListViewModel.DatabaseViewModel = databaseViewModel;
			databaseViewModel.ImportListViewModel = importListViewModel;

			mainWindow.ViewDataModel = databaseViewModel;
			mainWindow.ViewDataModel.IsSucceed = false;

			// The event is kept in a static field so UI code can later raise it and have
			// UIControlExternalEventHandler rerun the current controller inside Revit's API
			// context.
			UIControlExternalEventHandler.Instance = ExternalEvent.Create(new UIControlExternalEventHandler());
			return true;
		}

		/// <summary>
		/// The checks run in order and the first failure returns false. A type passes only if it is
		/// valid, its category matches one in the document settings via MatchesCategory, it is a
		/// model category, and it is a FamilySymbol whose family is OneLevelBased. For example, a
		/// wall-hosted or face-based type fails the last test.
		/// </summary>
		private bool IsSupportedSymbol(Element element)
		{
			ElementHolder holder = new ElementHolder();
			holder.TargetElement = element;

			if (!(holder.TargetElement?.IsValidObject ?? false))
			{
				return false;
			}

			if (!holder.TargetElement.Document.Settings.Categories.Cast<Category>().Any(holder.MatchesCategory))
			{
				return false;
			}

			if (!holder.TargetElement.Category.CategoryType.Equals(CategoryType.Model))
			{
				return false;
			}

			if (!(holder.TargetElement is ElementType))
			{
				return false;
			}

			FamilySymbol symbol = holder.TargetElement as FamilySymbol;
			if (symbol == null)
			{
				return false;
			}

			return symbol.Family.FamilyPlacementType.Equals(FamilyPlacementType.OneLevelBased);
		}

		public void CallAfterExecuting(List<XYZ> points)
		{
			Points = points;
		}

		/// <summary>
		/// The Where call in Init binds to this overload because the sequence holds FamilySymbol;
		/// it just forwards to the Element check.
		/// </summary>
		private bool IsSupportedSymbol(FamilySymbol symbol)
		{
			return IsSupportedSymbol((Element)symbol);
		}

		private sealed partial class ElementHolder
		{
			public Element TargetElement;
		}
	}
}
