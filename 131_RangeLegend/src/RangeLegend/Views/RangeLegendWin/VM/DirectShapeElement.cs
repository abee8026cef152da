using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.SchemaRecordsJournalNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RangeLegend.Views.RangeLegendWin.VM
{
	/// <summary>
	/// Представляет собой информацию о прямоформной форме в Revit, 
	/// и соответствующий ей рисунок.
	/// </summary>
	public class DirectShapeElement
	{
		/// <summary>
		/// Уникальный Id элемента на модели, соответствующий направленной 
		/// форме.
		/// </summary>
		private readonly string _originTopoElemUniqueId;
		/// <summary>
		/// Уникальный Id элемента на связанной модели, соответствующий 
		/// направленной форме.
		/// </summary>
		private readonly string _originRevitLinkTopoElemUniqueId;
		/// <summary>
		/// Текущий Id элемента direct shape образа, отображающего рисунок 
		/// цветового анализа.
		/// Может быть <see cref="ElementId.InvalidElementId"/> в случае, если по какой-то причине
		/// не удалось эклемент отобразить/создать.
		/// </summary>
		private ElementId _id;
		/// <summary>
		/// Тип рисунка цветового анализа.
		/// </summary>
		private AnalysType _analysType;
		/// <summary>
		/// Вид 3D, соответствующий прмоугольной форме.
		/// Может быть null, если вид был удален с момента платчередного определения вида,
		/// соответствующего прямоугольной форме.
		/// </summary>
		private Autodesk.Revit.DB.View _view;
		/// <summary>
		/// Документ, в котором размещена прямоугольная форма.
		/// </summary>
		private Document _doc;


		#region Конструкторы-фабрики -------------------------------------------

		/// <summary>
		/// Создает новый экземпляр прямоугольной формы на основе 
		/// указанного элемента цветового анализа.
		/// </summary>
		/// <param name="colorAnalysElem">Экземпляр колоранализа, по которому строится прямоугольная форма.</param>
		/// <param name="topoElemUniqueId">Ключ схемы, который находится в колоранализе
		/// и содержит уникальный Id топоэлемента,
		/// по которому построена легенда.</param>
		/// <param name="analysType">Тип рисунка цветового анализа.</param>
		/// <param name="revitLinkTopoElemUniqueId">Ключ схемы, который находится в колоранализе
		/// и содержит уникальный Id RevitLink, в котором расположен топоэлемент,
		/// по которому построен колоранализ.</param>
		public DirectShapeElement(Element colorAnalysElem, AnalysType analysType,
			string topoElemUniqueId, string revitLinkTopoElemUniqueId) {

			// Both source ids are fixed at construction. An empty or whitespace link id means the
			// terrain element lives in this document rather than in a linked model.
			_originTopoElemUniqueId = topoElemUniqueId;
			_originRevitLinkTopoElemUniqueId = revitLinkTopoElemUniqueId;
			_doc = colorAnalysElem.Document;

			// The shape id shown in the UI is the id of the color-analysis element itself, so it
			// is only as current as that element.
			Initialize(colorAnalysElem.Id);
			Initialize(analysType);
		}

		#endregion


		#region Свойства для привязки в UI -------------------------------------

		/// <summary>
		/// Заголовок.
		/// </summary>
		public string Header
			=> $"Тип рисунка цветового анализа: {AnalysType}";
		/// <summary>
		/// Первая строка.
		/// </summary>
		public string FirstRow
			=> $"Id элемента рисунка цветового анализа: {CurrentId}";
		/// <summary>
		/// Вторая строка.
		/// </summary>
		public string SecondRow
			=> GetSecondRowText();

		#endregion


		/// <summary>
		/// Текущий Id элемента direct shape образа, отображающего рисунок 
		/// цветового анализа.
		/// Может быть <see cref="ElementId.InvalidElementId"/> в случае, если по какой-то причине
		/// не удалось эклемент отобразить/создать.
		/// </summary>
		public ElementId CurrentId
			=> _id;
		private void Initialize(ElementId id)
			=> _id = id;


		/// <summary>
		/// Тип рисунка цветового анализа.
		/// </summary>
		public AnalysType AnalysType 
			=> _analysType;
		private void Initialize(AnalysType analysType)
			=> _analysType = analysType;


		/// <summary>
		/// Вид 3D, соответствующий прмоугольной форме.
		/// Не может быть null.
		/// </summary>
		public Autodesk.Revit.DB.View View {
			// Assigning a view immediately isolates this shape in it, which modifies the model. A
			// Revit transaction must therefore be open when the setter runs.
			set {
				_view = value;
				Initialize(_view as View3D, CurrentId);
			}
			get => _view;
		}
		/// <summary>
		/// Отображает форму в указанном виде и корректно
		/// отправляет её на передний план вида.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="directShapeId"></param>
		private void Initialize(View3D view, ElementId directShapeId) {

			// The shape is fetched from the document that owned the color-analysis element, not
			// from the view's document.
			var directShape = _doc.GetElement(directShapeId);

			// This unhides a permanently hidden shape before isolating it, so the isolation ends
			// up showing the shape.
			if (directShape.IsHidden(view))
				view.UnhideElements(new List<ElementId> 
				{ directShapeId });

			// Isolation starts as temporary and is then made permanent, so it survives after
			// temporary hide/isolate mode is reset.
			view.IsolateElementTemporary(directShapeId);
			view.ConvertTemporaryHideIsolateToPermanent();

			// Even an isolated element stays invisible if its workset is hidden in the view, so
			// the workset is made visible as well.
			SetWorksetOfDirectShapeVisible(view, directShape.WorksetId);
			SetGraphicsOverridesOff(view);
		}
		/// <summary>
		/// Переопределяет параметры графики для указанного вида, чтобы корректно 
		/// отобразить направленные формы.
		/// </summary>
		private void SetGraphicsOverridesOff(View3D view) {
			// The null-conditional call skips views that don't expose this parameter.
			view.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE)?.Set(ElementId.InvalidElementId);
		}
		/// <summary>
		/// Если указанный рабочий набор скрыт, то корректирует его данные для 
		/// корректного отображения элемента в указанном виде.
		/// </summary>
		private void SetWorksetOfDirectShapeVisible(Autodesk.Revit.DB.View view, WorksetId worksetId) {

			// Documents without worksharing report InvalidWorksetId, so they have no workset
			// visibility to change.
			if (worksetId.Equals(WorksetId.InvalidWorksetId))
				return;

			if (view.IsWorksetVisible(worksetId))
				return;

			view.SetWorksetVisibility(worksetId, WorksetVisibility.Visible);
		}


		/// <summary>
		/// Выполняет построение второй строки текста, которая отображается 
		/// в элементе знаачения легенды.
		/// </summary>
		private string GetSecondRowText() {

			// This is the default text, returned with a trailing period when the source element
			// can't be resolved or is invalid.
			var result = "Исходный элемент не найден или не является прямоугольником";

			var originElement = GetOriginRectangleElementOrDefault();
			if (originElement is null)
				return $"{result}.";

			// The builder already holds the source id line; comments and the area warning are
			// appended after it.
			var builder = GetThirdRowTextBuilderCopy();

			var paramOrignalDetails = originElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString();

			if (!string.IsNullOrWhiteSpace(paramOrignalDetails))
				builder.Append($"{System.Environment.NewLine}{paramOrignalDetails}");

			// The journal record is found by the UniqueId of the current shape element, so that
			// element must still exist in the document.
			var collorAnalysisSchemaRecord = IoCContainer.ResolveMain<IAnalysisRecordsJournal>()
				.GetRecordByColorAnalysUniqueId(_doc.GetElement(CurrentId).UniqueId);

			double directShapeArea = IoCContainer.ResolveMain<IAnalysisRecordsJournal>()
				.GetArea(collorAnalysisSchemaRecord);

			double originalElementArea = GetArea(originElement);
			// The warning fires when the relative difference exceeds 1%. For example, a recorded
			// area of 100 and a current area of 98.5 give 0.015, so the warning is shown. Both
			// areas are in Revit internal units.
			if (Math.Abs((directShapeArea - originalElementArea) / directShapeArea) > 0.01)
				builder.Append($"{System.Environment.NewLine}{System.Environment.NewLine}Площадь исходного элемента была изменена;");

			return builder.ToString();
		}
		/// <summary>
		/// Возвращает билдер для третьей строки описания пятна, который уже содержит 
		/// одну строку.
		/// </summary>
		/// <returns></returns>
		private StringBuilder GetThirdRowTextBuilderCopy() {

			// With no link id, the source element is looked up in this document; otherwise it is
			// looked up in the linked document.
			if (string.IsNullOrWhiteSpace(_originRevitLinkTopoElemUniqueId)) {
				var elem = _doc.GetElement(_originTopoElemUniqueId);
				return new StringBuilder($"Id исходного элемента: {elem.Id}");
			}

			var linkInstanceElem = _doc.GetElement(_originRevitLinkTopoElemUniqueId) as RevitLinkInstance;
			// An unresolved or invalid link yields an empty builder, so the output lacks the id
			// line.
			if (!IsElementValid(linkInstanceElem))
				return new StringBuilder();

			var originElement = linkInstanceElem?.GetLinkDocument().GetElement(_originTopoElemUniqueId);
			return new StringBuilder($"Id исходного RevitLink элемента: {linkInstanceElem.Id}, {originElement.Id}");
		}
		/// <summary>
		/// Получает элемент из памяти, на основе набора переданных данных о хранении 
		/// исходного элемента. Может вернуть null в случае неудачи.
		/// </summary>
		private Element GetOriginRectangleElementOrDefault() {
			// The lookup rules here match those in GetThirdRowTextBuilderCopy, with invalid
			// elements reported as null.
			if (string.IsNullOrWhiteSpace(_originRevitLinkTopoElemUniqueId)) {
				var element = _doc.GetElement(_originTopoElemUniqueId);
				return (!IsElementValid(element))
					? null
					: element;
			}

			var linkInstanceElem = _doc.GetElement(this._originRevitLinkTopoElemUniqueId) as RevitLinkInstance;
			if (!IsElementValid(linkInstanceElem))
				return null;

			var originElement = linkInstanceElem?.GetLinkDocument().GetElement(this._originTopoElemUniqueId);
			return (!IsElementValid(originElement))
				? null
				: originElement;

		}
		/// <summary>
		/// Выполняет проверку на существование и валидость элемента.
		/// </summary>
		/// <param name="elem"></param>
		/// <returns></returns>
		private bool IsElementValid(Element elem)
			=> elem is not null && elem.IsValidObject;
		/// <summary>
		/// Позволяет получить площадь элемента.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		private double GetArea(Element element) {

			// Only topography surfaces and toposolids have a known area here. Any other element
			// yields 0.
			if (element is TopographySurface ts)
				return ts.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED).AsDouble();

			if (element is Toposolid toposolid)
				return GetSummTopFacesAreaOfToposolid(toposolid);

			return 0;
		}
		/// <summary>
		/// Выполняет вычисление площади элемента ToposolidType,
		/// Переведенной во внутренние единицы измерения Revit.
		/// </summary>
		/// <param name="toposolid"></param>
		/// <returns></returns>
		private double GetSummTopFacesAreaOfToposolid(Toposolid toposolid) {

			// Toposolid area is the sum of its upward-facing faces only. References that don't
			// resolve to a Face are skipped.
			return HostObjectUtils
				.GetTopFaces(toposolid)
				.Select(x => toposolid.GetGeometryObjectFromReference(x))
				.Where(x => x is Face)
				.Cast<Face>()
				.Sum(x => x.Area);
		}
	}
}
