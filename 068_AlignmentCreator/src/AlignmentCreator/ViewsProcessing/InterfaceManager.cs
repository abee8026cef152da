/*
 * Sets up the drawing interface for the active document. Init records the UI application and
 * document, reads two highlight colors and a transparency flag from a per-user settings file, and
 * resolves two line styles by graphics-style category. It then hands the active graphical view and
 * those styles' category ids to IniViewStateProvider. Later, SetLineStyle applies the styles to
 * curves, and SetSettingsForWorkPlane uses the second color to restyle a work plane in a view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace AlignmentCreator.ViewsProcessing
{
	public class InterfaceManager
	{
		private readonly IniViewStateProvider iniViewStateProvider;

		private UIDocument uiDocument;

		private Autodesk.Revit.DB.Document document;

		private UIApplication uiApplication;

		/// <summary>
		/// Item1 comes from APP_COL, Item2 from PLANE_COL and Item3 from TRANSPARENT_0; fixed
		/// defaults fill any that are absent.
		/// </summary>
		private (Color, Color, bool) highlightSettings;

		/// <summary>
		/// Filled by CreateLineStyles; a value is InvalidElementId when no graphics style of that
		/// category exists.
		/// </summary>
		private Dictionary<InnerLineStyle, ElementId> lineStyles;

		public InterfaceManager(IniViewStateProvider iniViewStateProvider)
		{
			this.iniViewStateProvider = iniViewStateProvider;
		}

		public void Init(UIApplication uiapp)
		{
			this.InitDocument(uiapp);
			this.highlightSettings = this.GetHighlightSettings(uiapp);
			this.lineStyles = this.CreateLineStyles();
			// Only the active graphical view is prepared, together with the categories of the line
			// styles that were found.
			this.iniViewStateProvider.SetViews(this.document, new List<View>
		{
			uiapp.ActiveUIDocument.ActiveGraphicalView
		}, this.GetLineStyleIds());
		}

		private IList<ElementId> GetLineStyleIds()
		{
			// Ids that resolve to no element are removed by the null check, so the list can be
			// shorter than lineStyles.
			List<ElementId> ids = this.lineStyles
				.Select(x => x.Value)
				.Select(x => this.document.GetElement(x))
				.Where(x => x != null)
				.Cast<GraphicsStyle>()
				.Select(x => x.GraphicsStyleCategory.Id)
				.ToList();
			return ids;
		}

		private Dictionary<InnerLineStyle, ElementId> CreateLineStyles()
		{
			// Each style is looked up by the category id of its graphics style, and a style that
			// is not found maps to InvalidElementId.
			Dictionary<InnerLineStyle, ElementId> innerLineStyles = new Dictionary<InnerLineStyle, ElementId>()
		{
			{ InnerLineStyle.Sketch, this.FindGraphicsStyleId(new ElementId(-2000045L)) },
			{ InnerLineStyle.CrossLine, this.FindGraphicsStyleId(new ElementId(-2000530L)) }
		};
			return innerLineStyles;
		}

		public void SetLineStyle(IList<Curve> curves, InnerLineStyle innerLineStyle)
		{
			// Before Init, lineStyles is null and the call does nothing.
			bool flag = this.lineStyles is null;
			if (!flag)
			{
				// Only Sketch and CrossLine are keys, so any other InnerLineStyle value throws
				// KeyNotFoundException.
				ElementId item = this.lineStyles[innerLineStyle];
				foreach (Curve curf in curves)
				{
					// An exception from one curve is swallowed so the remaining curves are still
					// styled; the failing curve keeps its previous style.
					try
					{
						curf.SetGraphicsStyleId(item);
					}
					catch
					{

					}
				}
			}
		}

		public void SetLineStyle(Curve curve, InnerLineStyle lineStyle)
		{
			List<Curve> curs = new List<Curve>() { curve };
			this.SetLineStyle(curs, lineStyle);
		}

		private void InitDocument(UIApplication a)
		{
			this.uiDocument = a.ActiveUIDocument;
			this.document = a.ActiveUIDocument.Document;
			this.uiApplication = a;
		}

		private ElementId FindGraphicsStyleId(ElementId a)
		{
			// Each call scans all graphics styles, and the first one whose category id equals the
			// argument wins.
			GraphicsStyle graphicsStyle = new FilteredElementCollector(this.document).OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>().FirstOrDefault<GraphicsStyle>((GraphicsStyle x) => x.GraphicsStyleCategory.Id == a);
			ElementId id = (graphicsStyle != null ? graphicsStyle.Id : null);
			if (id == null)
			{
				id = ElementId.InvalidElementId;
			}
			ElementId elementId = id;
			return elementId;
		}

		public (Color, Color, bool) GetHighlightSettings(UIApplication uiApplication)
		{
			string str = System.Environment.UserName;
			Color color = null;
			Color color1 = null;
			// The path includes the Windows user name and the Revit version number, so each user
			// and each version reads a separate file.
			string str1 = String
			.Format(
				"C:\\Users//{0}//AppData//Roaming//WELLETEC//" +
				"Alignment//{1}//AlCr.ini",
				new object[]
				{
					str,
					uiApplication.Application.VersionNumber
				});
			bool flag = !System.IO.File.Exists(str1);
			(Color, Color, bool) nulls;
			if (flag)
			{
				// When the file is missing, the fixed default colors are used and transparency is
				// on.
				nulls = (new Color(0, 59, 186), new Color(255, 255, 255), true);
			}
			else
			{
				StreamReader streamReader = new StreamReader(str1);
				try
				{
					bool? nullable = null;
					// Reading stops at end of file, where any key not yet seen takes the same
					// defaults, or earlier once all three keys have parsed. Until then, a later
					// line for a key overwrites an earlier one.
					while (true)
					{
						string str2 = streamReader.ReadLine();
						bool str3 = str2 is null;
						if (str3)
						{
							Color color2 = color ?? new Color(0, 59, 186);
							Color color3 = color1 ?? new Color(255, 255, 255);
							bool valueOrDefault = nullable.GetValueOrDefault(true);
							nulls = (color2, color3, valueOrDefault);
							break;
						}

						bool flag1 = str2.StartsWith(@"APP_COL=");
						if (flag1)
						{
							int num;
							// Only the text between the first and second '=' is parsed; a value
							// that is not an integer is ignored and the previous value is kept.
							if (int.TryParse(str2.Split(new char[] { '=' })[1], out num))
							{
								color = this.ToColor(num);
							}
						}
						bool flag3 = str2.StartsWith(@"PLANE_COL=");
						if (flag3)
						{
							int num1;
							if (int.TryParse(str2.Split(new char[] { '=' })[1], out num1))
							{
								color1 = this.ToColor(num1);
							}
						}
						bool flag5 = str2.StartsWith(@"TRANSPARENT_0=");
						if (flag5)
						{
							int num2;
							if (int.TryParse(str2.Split(new char[] { '=' })[1], out num2))
							{
								// Only 1 gives true; any other integer gives false.
								nullable = new bool?(num2 == 1);
							}
						}
						bool flag7 = color is null || !nullable.HasValue || color1 is null;
						if (!flag7)
						{
							nulls = (
								color, 
								color1, 
								nullable.Value
							);
							break;
						}
					}
				}
				finally
				{
					((IDisposable)streamReader)?.Dispose();
				}
			}
			return nulls;
		}

		private Color ToColor(int a)
		{
			// Red sits in the lowest byte. Example: 65280 gives red 65280 % 256 = 0, green 65280 /
			// 256 % 256 = 255 and blue 0.
			byte red = (byte)(a % 256);
			int green = a / 256 % 256;
			int blue = a / (256 * 256) % 256;
			Color color = new Color(red, (byte)green, (byte)blue);
			return color;
		}

		public void SetSettingsForWorkPlane(ElementId workPlaneId, View view)
		{
			// Views that do not allow graphics overrides are left unchanged.
			bool flag = !view.AreGraphicsOverridesAllowed();
			if (!flag)
			{
				OverrideGraphicSettings overrideGraphicSetting = new OverrideGraphicSettings();
				bool? nullable = view?.IsValidObject;
				bool valueOrDefault = nullable.GetValueOrDefault();
				if (valueOrDefault)
				{
					// Starting from the element's existing overrides keeps its other override
					// settings.
					overrideGraphicSetting = view.GetElementOverrides(workPlaneId);
				}

				// Full surface transparency leaves only the plane's projection lines visible,
				// drawn in the configured plane color.
				overrideGraphicSetting.SetSurfaceTransparency(100);
				overrideGraphicSetting.SetProjectionLineColor(this.highlightSettings.Item2);
				view.SetElementOverrides(workPlaneId, overrideGraphicSetting);
			}
		}
	}
}
