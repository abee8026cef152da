/*
 * Holds process-wide static state shared by the picking and line-drawing handlers. This covers the
 * drawing and selection states, the picked point, the previous document, the external event, the
 * Revit version and the translation file path. Values persist until they are overwritten, and
 * ResetAllSettings clears only the drawing-related part.
 */
using System;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan;
using ML.NewPickObjectAndOptionsBar.MultipleLinesSelection;

namespace ML.NewPickObjectAndOptionsBar.Handlers
{
	public static class ApplicationSettings
	{
		private static DrawLineState _drawLineState;
		private static LineSelectionState _lineSelectionState;
		private static XYZ _pickedPointForDrawing;
		private static NeedToDrawLine _needToDrawLine;
		private static bool _isFrontOrBackView;
		private static Document _docPrevious;
		private static ExternalEvent _externalEvent;
		private static string _multiLangJsonFile;

		public static NeedToDrawLine NeedToDrawLine
		{
			get => _needToDrawLine;
			set => _needToDrawLine = value;
		}

		public static LineSelectionState LineSelectionState
		{
			get => _lineSelectionState;
			set => _lineSelectionState = value;
		}

		public static DrawLineState DrawLineState
		{
			get => _drawLineState;
			set => _drawLineState = value;
		}

		public static bool IsFrontOrBackView
		{
			get => _isFrontOrBackView;
			set => _isFrontOrBackView = value;
		}

		public static XYZ PickedPointForDrawing
		{
			get => _pickedPointForDrawing;
			set => _pickedPointForDrawing = value;
		}

		public static Document DocPrevious
		{
			get => _docPrevious;
			set => _docPrevious = value;
		}

		public static ExternalEvent ExternalEvent
		{
			get => _externalEvent;
			set => _externalEvent = value;
		}

		public static string MultiLangJsonFile
		{
			get => _multiLangJsonFile;
			set => _multiLangJsonFile = value;
		}

		static int revitVersion;

		internal static int GetRevitVersion()
		{
			return revitVersion;
		}

		internal static int RevitVersion => revitVersion;

		internal static void SetRevitVersion(int version)
		{
			revitVersion = version;
		}

		public static int CurrentTabSelectionLevel { get; set; } = 0;

		/// <summary>
		/// Leaves DocPrevious, ExternalEvent, MultiLangJsonFile and the Revit version untouched.
		/// </summary>
		public static void ResetAllSettings()
		{
			_pickedPointForDrawing = null;

			_needToDrawLine = NeedToDrawLine.Not;
			_lineSelectionState = null; // Состояние выбора окна на котором был обьект
			_drawLineState = null; // Состояние выбора окна на котором был обьект
			_isFrontOrBackView = false;
			CurrentTabSelectionLevel = 0;
		}

		/// <summary>
		/// Walks two folders up from the assembly's folder and appends Lang; the file name is the
		/// assembly name up to its first underscore, plus _Translations.json. For example, an
		/// assembly at X/A/B/Tool_Main.dll yields X/Lang/Tool_Translations.json.
		/// </summary>
		public static void InitializeMultilangFilePath()
		{
			var assLocation = Assembly.GetExecutingAssembly().Location;
			string path = Path.GetDirectoryName(assLocation);
			int levelsUp = 2;
			for (int i = 0; i < levelsUp; i++)
			{
				path = Directory.GetParent(path)?.FullName;
			}

			path = Path.Combine(path, "Lang");

			// Получаем имя программы без расширения
			string programName = Path.GetFileNameWithoutExtension(assLocation);

			// Создаем имя JSON-файла на основе имени программы
			MultiLangJsonFile
				= Path.Combine(path, $"{programName.Split('_')[0]}_Translations.json");
		}

		/// <summary>
		/// Parses the running Revit's VersionNumber string into the value returned by RevitVersion
		/// and GetRevitVersion.
		/// </summary>
		internal static void SetRevitVersion(UIControlledApplication application)
		{
			revitVersion = Convert.ToInt32(application.ControlledApplication.VersionNumber);
		}
	}
}
