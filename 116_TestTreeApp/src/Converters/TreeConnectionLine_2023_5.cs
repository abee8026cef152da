using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Resources;
using System.Windows.Data;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using CheckMulti;
using TestTreeApp.Handlers;
using TestTreeApp.PressKeyNS;
using TestTreeApp.UsersWindowWPF.MVVM.Entities;
using TestTreeApp.UsersWindowWPF.MVVM.View;

namespace TestTreeApp { // the tree connection tool's own localizer, resources and trackers: other parts hold global classes of the same names
internal static class Localizer
{
	private static MultiLan.MultiLan multiLan;

	internal static string Translate(string textKey)
	{
		string text = string.Empty;
		if (File.Exists(TestTreeApp.Handlers.ApplicationSettings.MultiLangJsonFile))
		{
			if (multiLan == null)
			{
				multiLan = new MultiLan.MultiLan(TestTreeApp.Handlers.ApplicationSettings.MultiLangJsonFile);
			}
			text = multiLan.Translate(textKey);
		}
		else
		{
			text = Resources2.GetResourceManager().GetString(textKey);
		}
		return text;
	}
}
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
internal sealed class Resources2
{
	private static ResourceManager resourceManager;

	private static CultureInfo resourceCulture;

	internal Resources2()
	{
	}

	internal static ResourceManager GetResourceManager()
	{
		if (resourceManager == null)
		{
			ResourceManager manager = new ResourceManager(StringTable.fc(299040823), typeof(Resources2).Assembly);
			resourceManager = manager;
		}
		return resourceManager;
	}

	internal static CultureInfo GetResourceCulture()
	{
		return resourceCulture;
	}

	internal static void SetResourceCulture(CultureInfo culture)
	{
		resourceCulture = culture;
	}

	internal static string GetLocalizedText01()
	{
		return GetResourceManager().GetString(StringTable.fc(299040802), resourceCulture);
	}

	internal static string GetLocalizedText02()
	{
		return GetResourceManager().GetString(StringTable.fc(299040787), resourceCulture);
	}

	internal static string GetLocalizedText03()
	{
		return GetResourceManager().GetString(StringTable.fc(299040771), resourceCulture);
	}

	internal static string GetLocalizedText04()
	{
		return GetResourceManager().GetString(StringTable.fc(299040877), resourceCulture);
	}

	internal static string GetLocalizedText05()
	{
		return GetResourceManager().GetString(StringTable.fc(299040841), resourceCulture);
	}

	internal static string GetLocalizedText06()
	{
		return GetResourceManager().GetString(StringTable.fc(299040945), resourceCulture);
	}

	internal static string GetLocalizedText07()
	{
		return GetResourceManager().GetString(StringTable.fc(299040914), resourceCulture);
	}

	internal static string GetLocalizedText08()
	{
		return GetResourceManager().GetString(StringTable.fc(299040898), resourceCulture);
	}

	internal static string GetLocalizedText09()
	{
		return GetResourceManager().GetString(StringTable.fc(299041011), resourceCulture);
	}

	internal static string GetLocalizedText10()
	{
		return GetResourceManager().GetString(StringTable.fc(299040987), resourceCulture);
	}

	internal static string GetLocalizedText11()
	{
		return GetResourceManager().GetString(StringTable.fc(299044332), resourceCulture);
	}

	internal static string GetLocalizedText12()
	{
		return GetResourceManager().GetString(StringTable.fc(299044318), resourceCulture);
	}

	internal static string GetLocalizedText13()
	{
		return GetResourceManager().GetString(StringTable.fc(299040983), resourceCulture);
	}

	internal static string GetLocalizedText14()
	{
		return GetResourceManager().GetString(StringTable.fc(299041082), resourceCulture);
	}

	internal static string GetLocalizedText15()
	{
		return GetResourceManager().GetString(StringTable.fc(299041067), resourceCulture);
	}

	internal static string GetLocalizedText16()
	{
		return GetResourceManager().GetString(StringTable.fc(299041041), resourceCulture);
	}

	internal static string GetLocalizedText17()
	{
		return GetResourceManager().GetString(StringTable.fc(299041038), resourceCulture);
	}

	internal static string GetLocalizedText18()
	{
		return GetResourceManager().GetString(StringTable.fc(299041142), resourceCulture);
	}

	internal static string GetLocalizedText19()
	{
		return GetResourceManager().GetString(StringTable.fc(299041598), resourceCulture);
	}

	internal static string GetLocalizedText20()
	{
		return GetResourceManager().GetString(StringTable.fc(299041552), resourceCulture);
	}

	internal static string GetLocalizedText21()
	{
		return GetResourceManager().GetString(StringTable.fc(299041718), resourceCulture);
	}

	internal static string GetLocalizedText22()
	{
		return GetResourceManager().GetString(StringTable.fc(299041104), resourceCulture);
	}

	internal static string GetLocalizedText23()
	{
		return GetResourceManager().GetString(StringTable.fc(299043504), resourceCulture);
	}

	internal static string GetLocalizedText24()
	{
		return GetResourceManager().GetString(StringTable.fc(299043447), resourceCulture);
	}

	internal static string GetLocalizedText25()
	{
		return GetResourceManager().GetString(StringTable.fc(299043400), resourceCulture);
	}

	internal static string GetLocalizedText26()
	{
		return GetResourceManager().GetString(StringTable.fc(299041091), resourceCulture);
	}

	internal static string GetLocalizedText27()
	{
		return GetResourceManager().GetString(StringTable.fc(299041184), resourceCulture);
	}

	internal static string GetLocalizedText28()
	{
		return GetResourceManager().GetString(StringTable.fc(299041272), resourceCulture);
	}

	internal static string GetLocalizedText29()
	{
		return GetResourceManager().GetString(StringTable.fc(299041254), resourceCulture);
	}

	internal static string GetLocalizedText30()
	{
		return GetResourceManager().GetString(StringTable.fc(299042361), resourceCulture);
	}

	internal static string GetLocalizedText31()
	{
		return GetResourceManager().GetString(StringTable.fc(299042340), resourceCulture);
	}

	internal static string GetLocalizedText32()
	{
		return GetResourceManager().GetString(StringTable.fc(299042310), resourceCulture);
	}

	internal static string GetLocalizedText33()
	{
		return GetResourceManager().GetString(StringTable.fc(299042410), resourceCulture);
	}

	internal static string GetLocalizedText34()
	{
		return GetResourceManager().GetString(StringTable.fc(299042399), resourceCulture);
	}

	internal static string GetLocalizedText35()
	{
		return GetResourceManager().GetString(StringTable.fc(299042374), resourceCulture);
	}

	internal static string GetLocalizedText36()
	{
		return GetResourceManager().GetString(StringTable.fc(299042464), resourceCulture);
	}

	internal static string GetLocalizedText37()
	{
		return GetResourceManager().GetString(StringTable.fc(299042454), resourceCulture);
	}

	internal static string GetLocalizedText38()
	{
		return GetResourceManager().GetString(StringTable.fc(299042547), resourceCulture);
	}

	internal static string GetLocalizedText39()
	{
		return GetResourceManager().GetString(StringTable.fc(299042518), resourceCulture);
	}

	internal static string GetLocalizedText40()
	{
		return GetResourceManager().GetString(StringTable.fc(299042601), resourceCulture);
	}

	internal static string GetLocalizedText41()
	{
		return GetResourceManager().GetString(StringTable.fc(299044108), resourceCulture);
	}

	internal static string GetLocalizedText42()
	{
		return GetResourceManager().GetString(StringTable.fc(299044132), resourceCulture);
	}

	internal static string GetLocalizedText43()
	{
		return GetResourceManager().GetString(StringTable.fc(299042560), resourceCulture);
	}

	internal static string GetLocalizedText44()
	{
		return GetResourceManager().GetString(StringTable.fc(299041361), resourceCulture);
	}

	internal static string GetLocalizedText45()
	{
		return GetResourceManager().GetString(StringTable.fc(299041440), resourceCulture);
	}

	internal static string GetLocalizedText46()
	{
		return GetResourceManager().GetString(StringTable.fc(299041303), resourceCulture);
	}

	internal static string GetLocalizedText47()
	{
		return GetResourceManager().GetString(StringTable.fc(299041397), resourceCulture);
	}

	internal static string GetLocalizedText48()
	{
		return GetResourceManager().GetString(StringTable.fc(299041349), resourceCulture);
	}

	internal static string GetLocalizedText49()
	{
		return GetResourceManager().GetString(StringTable.fc(299041326), resourceCulture);
	}

	internal static string GetLocalizedText50()
	{
		return GetResourceManager().GetString(StringTable.fc(299041421), resourceCulture);
	}

	internal static string GetLocalizedText51()
	{
		return GetResourceManager().GetString(StringTable.fc(299041336), resourceCulture);
	}

	internal static string GetLocalizedText52()
	{
		return GetResourceManager().GetString(StringTable.fc(299044239), resourceCulture);
	}

	internal static string GetLocalizedText53()
	{
		return GetResourceManager().GetString(StringTable.fc(299042649), resourceCulture);
	}
}
internal static partial class GeometryIntersections
{
	private sealed partial class PointSelectorCache
	{
		public static Func<IntersectionResult, XYZ> cachedSelector;

		public static readonly PointSelectorCache instance = new PointSelectorCache();
	}

	internal static XYZ FindIntersectionPoint(Curve curve1, Curve curve2)
	{
		XYZ result = null;
		IntersectionResultArray resultArray = null;
		SetComparisonResult setComparisonResult = curve1.Intersect(curve2, out resultArray);
		if (setComparisonResult == SetComparisonResult.Overlap && resultArray != null && resultArray.Size > 0)
		{
			result = resultArray[0].XYZPoint;
		}
		return result;
	}

	internal static List<XYZ> FindIntersectionPoints(Curve curve, Curve curve2)
	{
		List<XYZ> list = new List<XYZ>();
		SetComparisonResult setComparisonResult = curve.Intersect(curve2, out IntersectionResultArray resultArray);
		if (setComparisonResult == SetComparisonResult.Disjoint || setComparisonResult == SetComparisonResult.Overlap || setComparisonResult == SetComparisonResult.Subset)
		{
			if (resultArray != null && resultArray.Size > 0)
			{
				list = Enumerable.ToList(Enumerable.Select(Enumerable.Cast<IntersectionResult>(resultArray), PointSelectorCache.cachedSelector ?? (PointSelectorCache.cachedSelector = new Func<IntersectionResult, XYZ>(PointSelectorCache.instance.SelectPoint))));
			}
		}
		return list;
	}
}
internal static class SyncStateTracker
{
	private static bool isSynchronizing;

	public static bool IsSynchronizing()
	{
		return isSynchronizing;
	}

	public static void SetSynchronizing(bool value)
	{
		isSynchronizing = value;
	}

	public static void OnDocumentSynchronizing(object sender, DocumentSynchronizingWithCentralEventArgs args)
	{
		isSynchronizing = true;
	}

	public static void OnDocumentSynchronized(object sender, DocumentSynchronizedWithCentralEventArgs args)
	{
		isSynchronizing = false;
	}

	public static void OnCommandExecuted(object sender, ExecutedEventArgs args)
	{
		SystemSounds.Beep.Play();
	}
}
}
namespace Converters
{
	using TestTreeApp;
	internal sealed partial class FamilyNameConverter : IValueConverter
	{
		private sealed partial class SelectorCache
		{
			public static Func<EnvPlantingFamilies, string> familyNameSelector;

			public static readonly SelectorCache instance = new SelectorCache();
		}

		private sealed partial class ConversionState
		{
			public string nameToMatch;
		}

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ConversionState state = new ConversionState();
			string result = string.Empty;
			state.nameToMatch = value as string;
			if (FamilyCollectionKeeper.Families != null)
			{
				if (CollectionChecks.fh<EnvPlantingFamilies>(FamilyCollectionKeeper.Families))
				{
					result = Enumerable.FirstOrDefault(Enumerable.Select(Enumerable.Where<EnvPlantingFamilies>(FamilyCollectionKeeper.Families, new Func<EnvPlantingFamilies, bool>(state.MatchesName)), SelectorCache.familyNameSelector ?? (SelectorCache.familyNameSelector = new Func<EnvPlantingFamilies, string>(SelectorCache.instance.SelectFamilyName)))) ?? string.Empty;
				}
			}
			return result;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	internal sealed class EnumValueConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (parameter is string text)
			{
				if (Enum.IsDefined(value.GetType(), value))
				{
					return Enum.Parse(value.GetType(), text).Equals(value);
				}
				return System.Windows.DependencyProperty.UnsetValue;
			}
			return System.Windows.DependencyProperty.UnsetValue;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!true.Equals(value))
			{
				return System.Windows.Data.Binding.DoNothing;
			}
			if (parameter is string text)
			{
				return Enum.Parse(targetType, text);
			}
			return System.Windows.DependencyProperty.UnsetValue;
		}
	}

	internal sealed partial class MultiValueTextConverter : IValueConverter
	{
		private sealed partial class TextSelectorCache
		{
			public static Func<string, string> splitSelector;

			public static Func<string, string> joinSelector;

			public static readonly TextSelectorCache instance = new TextSelectorCache();
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string actionName = parameter as string;
			string text;
			if (actionName != null)
			{
				if (actionName.Contains(StringTable.fc(299041744)))
				{
					string[] array = Enumerable.ToArray<string>(Enumerable.Select<string, string>(actionName.Split(new char[1]
					{
						'|'
					}), TextSelectorCache.splitSelector ?? (TextSelectorCache.splitSelector = new Func<string, string>(TextSelectorCache.instance.SelectSplitPart))));
					string[] array2 = Enumerable.ToArray<string>(Enumerable.Select<string, string>(array, TextSelectorCache.joinSelector ?? (TextSelectorCache.joinSelector = new Func<string, string>(TextSelectorCache.instance.SelectJoinPart))));
					text = string.Join(StringTable.fc(299041736), array2);
				}
				else if (actionName.Contains(StringTable.fc(299041730)))
				{
					text = Localizer.Translate(Enumerable.First<string>(actionName.Split(new char[1]
					{
						'^'
					}))).ToUpperInvariant();
				}
				else
				{
					text = Localizer.Translate(actionName);
				}
			}
			else
			{
				text = string.Empty;
			}
			return text;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return string.Empty;
		}
	}
}
namespace TestTreeApp
{
	public class App : IExternalApplication
	{
		private static class SyncEventHandlers
		{
			public static EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedHandler;

			public static EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingHandler;
		}

		private static AddInId addInId;

		public static AddInId AddInsId => addInId;

		public Result OnStartup(UIControlledApplication uiApp)
		{
			TestTreeApp.Handlers.ApplicationSettings.InitializeMultilangFilePath();
			ControlledApplication controlledApplication = uiApp.ControlledApplication;
			EventHandler<DocumentSynchronizedWithCentralEventArgs> eventHandler = SyncEventHandlers.DocumentSynchronizedHandler;
			if (eventHandler == null)
			{
				eventHandler = new EventHandler<DocumentSynchronizedWithCentralEventArgs>(SyncStateTracker.OnDocumentSynchronized);
				SyncEventHandlers.DocumentSynchronizedHandler = eventHandler;
			}
			controlledApplication.DocumentSynchronizedWithCentral += eventHandler;
			ControlledApplication controlledApplication2 = uiApp.ControlledApplication;
			EventHandler<DocumentSynchronizingWithCentralEventArgs> eventHandler2 = SyncEventHandlers.DocumentSynchronizingHandler;
			if (eventHandler2 == null)
			{
				eventHandler2 = new EventHandler<DocumentSynchronizingWithCentralEventArgs>(SyncStateTracker.OnDocumentSynchronizing);
				SyncEventHandlers.DocumentSynchronizingHandler = eventHandler2;
			}
			controlledApplication2.DocumentSynchronizingWithCentral += eventHandler2;
			addInId = uiApp.ActiveAddInId;
			new TestTreeApp.Updater.UpdaterClass(addInId);
			new TestTreeApp.Updater.AssemblyContentParameterUpdater(addInId);
			new TestTreeApp.Updater.DuplicateViewUpdater(addInId);
			new TestTreeApp.Updater.DeletePlantsProcessor(addInId);
			new TestTreeApp.Updater.DeleteSplineProcessor(addInId);
			new TestTreeApp.Updater.PlaceAndConnectBuilder(addInId);
			new TestTreeApp.Updater.NotTreeConnectionAsmblUpdater(addInId);
			new TestTreeApp.Updater.AssemblyCreateUpdater(addInId);
			TestTreeApp.Messages.CannotAddTreeToAssembly.Initialise();
			TestTreeApp.Messages.CannotAddTreeInEditMode.Initialise();
			return Result.Succeeded;
		}

		public Result OnShutdown(UIControlledApplication a)
		{
			return Result.Succeeded;
		}
	}
	public static class ApplicationFacade
	{
		private static UsersWindow form;

		private static RequestHandler requestHandler;

		private static ExternalEvent externalEvent;

		public static UsersWindow MyForm
		{
			get
			{
				return form;
			}
			set
			{
				form = value;
			}
		}

		public static void ShowForm(UIApplication uiapp)
		{
			bool flag = form == null || !form.IsLoaded;
			if (flag)
			{
				WindowHandler.ResetWin32Window();
				ApplicationSettings.ResetAllSettings();
				if (!AssemblyContentParameterSettings.Common.ParameterUtils.CheckIfParameterExist(uiapp.ActiveUIDocument.Document))
				{
					ApplicationSettings.ParameterExist = ContentParameterExist.None;
				}
				requestHandler = new RequestHandler();
				externalEvent = ExternalEvent.Create(requestHandler);
				form = new UsersWindow(uiapp, uiapp.ActiveUIDocument.Document, externalEvent, requestHandler);
				form.Show();
				ApplicationSettings.FormShowed = FormShowed.Showed;
				WindowHandler.GetActiveWin32Window();
				WindowHandler.SetRevitAsFather(form, uiapp);
				WindowHandler.SetStartPosition(form, uiapp);
			}
		}

		public static void MakeRequestWithoutForm(RequestId request)
		{
			if (requestHandler == null)
			{
				requestHandler = new RequestHandler();
			}
			externalEvent = ExternalEvent.Create(requestHandler);
			requestHandler.Request.Make(request);
			externalEvent.Raise();
		}

		public static void CloseForm()
		{
			if (form != null)
			{
				form.Close();
			}
			form = null;
			requestHandler = null;
			externalEvent.Dispose();
			externalEvent = null;
			ApplicationSettings.FormShowed = FormShowed.None;
		}
	}
	[Transaction(TransactionMode.Manual)]
	public class Command : IExternalCommand, IExternalCommandAvailability
	{
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);
			UIApplication application = commandData.Application;
			UIDocument activeUIDocument = application.ActiveUIDocument;
			Document document = activeUIDocument.Document;
			try
			{
				if (activeUIDocument.ActiveView is ViewPlan)
				{
					ApplicationFacade.ShowForm(application);
					return Result.Succeeded;
				}
				return Result.Failed;
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(StringTable.fc(299043343), new object[5]
				{
					Localizer.Translate(StringTable.fc(299043447)),
					System.Environment.NewLine,
					System.Environment.NewLine,
					Localizer.Translate(StringTable.fc(299043400)),
					ex
				}), Localizer.Translate(StringTable.fc(299043504)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return Result.Failed;
			}
		}

		bool IExternalCommandAvailability.IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			try
			{
				Autodesk.Revit.DB.View view = applicationData.ActiveUIDocument?.ActiveGraphicalView;
				if (view != null)
				{
					return view is ViewPlan;
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
namespace TestTreeApp.Common
{
	public class AllSplines
	{
		private List<SplineWithTrees> splines;

		public List<SplineWithTrees> Splines
		{
			get
			{
				return splines;
			}
			set
			{
				splines = value;
			}
		}

		public AllSplines()
		{
			splines = new List<SplineWithTrees>();
		}
	}
}
