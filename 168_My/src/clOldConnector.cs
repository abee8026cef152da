using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Globalization;
using ValidatorForBigValues.Enums;
using clLengthUnit = ValidatorForBigValues.Modules.clLengthUnit;

/// <summary>
/// Connector для версий Revit 2018-2024
/// Исполняемые методы подключаются автоматически при инициализации экземпляра клОлд коннектор исходя из версий Revit
/// </summary>
public class clOldConnector
{
	/// <summary>
	/// Chosen once in the constructor and never replaced, so one instance always serves a single
	/// Revit release.
	/// </summary>
	iOldConnector _implementation;

	/// <summary>
	/// Takes the release string from the running application, so the document only decides which
	/// implementation is picked.
	/// </summary>
	public clOldConnector(Document doc) : this(doc.Application.VersionNumber)
	{
	}
	public clOldConnector(string RevitVersion)
	{
		// Matching is by exact string, so a value such as " 2023" or "2023.1" falls through to the
		// default branch.
		switch(RevitVersion)
		{
			// Releases 2022, 2023 and 2024 share one implementation.
			case "2024":
			{
				_implementation = new clImpliment22();

				break;
			}
			case "2023":
			{
				_implementation = new clImpliment22();
				break;
			}
			case "2022":
			{
				_implementation = new clImpliment22();
				break;
			}
			// Only 2021 gets its own implementation.
			case "2021":
			{
				_implementation = new clImpliment21();
				break;
			}
			// Releases 2018, 2019 and 2020 share one implementation.
			case "2020":
			{
				_implementation = new clImpliment20();
				break;
			}
			case "2019":
			{
				_implementation = new clImpliment20();
				break;
			}
			case "2018":
			{
				_implementation = new clImpliment20();
				break;
			}
			// Any other string, including releases before 2018 or after 2024, uses the 2021
			// implementation.
			default:
			{
				_implementation = new clImpliment21();

				break;
			}
		}
	}
	/// <summary>
	/// Конвертирует данные из внутренней системы Revit в функциональные единицы измерения (Значение double)
	/// </summary>
	/// <param name="doc">Текущий документ</param>
	/// <param name="val">Входящее значение</param>
	/// <param name="internalUnitType">Тип внутренних единиц измерения</param>
	/// <returns>Возвращает исходящее значение double</returns>
	public double ConvertFromInternalUnits(Document doc, double val, InternalUnitType internalUnitType = InternalUnitType.Length)
	{
		// Whole numbers skip the version-specific code. Math.Round uses banker's rounding, so 2.5
		// becomes 2 and 3.5 becomes 4. The int result widens back to double. Values outside the
		// Int32 range, and NaN, throw OverflowException.
		if(internalUnitType.Equals(InternalUnitType.IntegerType))
		{
			return System.Convert.ToInt32(Math.Round(val));
		}
		else
		{
			return _implementation.ConvertFromInternalUnits(doc, val, internalUnitType);
		}
	}
	/// <summary>
	/// Преобразует данные из функциональных единиц в внутренние единицы измерения Revit (Значения double)
	/// </summary>
	/// <param name="doc">Текущий документ</param>
	/// <param name="val">Входящее значение</param>
	/// <param name="internalUnitType">Тип внутренних единиц измерения</param>
	/// <returns>Возвращает исходящее значение double</returns>
	public double ConvertToInternalUnits(Document doc, double val, InternalUnitType internalUnitType = InternalUnitType.Length)
	{
		// Same whole-number rule as ConvertFromInternalUnits: no unit scaling is applied, so
		// converting to and from internal units gives the same number.
		if(internalUnitType.Equals(InternalUnitType.IntegerType))
		{
			return System.Convert.ToInt32(Math.Round(val));
		}
		else
		{
			return _implementation.ConvertToInternalUnits(doc, val, internalUnitType);
		}
	}
	/// <summary>
	/// Выдает текущие единицы отображения измерения
	/// </summary>
	/// <param name="u">Единицы измерения текущего документа</param>
	/// <returns>Длину в текущих единицах измерения documents</returns>
	public clLengthUnit GetLengthDisplayUnits(Units u)
	{
		return _implementation.GetLengthDisplayUnits(u);
	}
	/// <summary>
	/// Выполняет конвертацию значения в текущие едниицы измерения
	/// </summary>
	/// <param name="value">Количество единиц измерения</param>
	/// <param name="currentDisplayUnit">Текущий тип единицы измерения</param>
	/// <param name="desiredDisplayUnit">Ожидаемый тип единицы измерения</param>
	/// <returns></returns>
	public double Convert(double value, clLengthUnit currentDisplayUnit, clLengthUnit desiredDisplayUnit)
	{
		return _implementation.Convert(value, currentDisplayUnit, desiredDisplayUnit);
	}
	/// <summary>
	/// Конвертирует текст в пользовательский формат
	/// </summary>
	/// <param name="text">Входящий текст</param>
	/// <param name="units">Единицы измерения вызываемого файла</param>
	/// <param name="internalUnitType">Тип значения внутренних единиц измерения</param>
	/// <returns>Исходящий текст в формате пользователя</returns>
	public string ChangeTextToExternalUnitFormat(string text, Units units, InternalUnitType internalUnitType)
	{
		// For whole numbers the text is parsed with the invariant culture rather than the document
		// units, and the rounded integer is returned as text.
		if(internalUnitType.Equals(InternalUnitType.IntegerType))
		{
			double value = 0;

			// NumberStyles.Any accepts thousands separators, exponents and currency symbols. With
			// the invariant culture a comma is a group separator, so "2,5" parses as 25 and
			// "1,234.6" becomes "1235".
			if(double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
			{
				return System.Convert.ToInt32(Math.Round(value)).ToString();
			}
			else
			{
				// Callers must expect null for text that does not parse; the version-specific
				// branch returns its own result instead.
				return null;
			}
		}
		else
		{
			return _implementation.ChangeTextToExternalUnitFormat(text, units, internalUnitType);
		}
	}
	/// <summary>
	/// Пытается преобразовать строку, представляющую значение, предоставленное пользователем, в значение в системе
	/// внутренний блок.
	/// </summary>
	/// <param name="text">Текст для разбора.</param>
	/// <param name="units">Единицы измерения вызываемого файла</param>
	/// <param name="internalUnitType">Тип внутренних единиц измерения</param>
	/// <param name="value">Переменная, куда будет сохранено значение в внутр. единицах</param>
	/// <returns></returns>
	public bool TryParse(string text, Units units, InternalUnitType internalUnitType, ref double value)
	{
		if(internalUnitType.Equals(InternalUnitType.IntegerType))
		{
			// On failure double.TryParse sets value to 0, so the caller's previous value is lost
			// even though false is returned.
			var success = double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value);

			if(success)
			{
				// The result is rounded but stays a double, so unlike the other whole-number
				// branches very large values do not overflow here.
				value = Math.Round(value);
			}

			return success;
		}
		else
		{
			return _implementation.TryParse(text, units, internalUnitType, ref value);
		}
	}
	/// <summary>
	/// Преобразует значение из внутренних единиц измерения Revit в блок, выбранный пользователем, для заданного типа единицы.
	/// и возвращает отформатированную строку для отображения. Блок отображения, выбранный в данный момент для типа предмета, или
	/// блок по умолчанию будет использоваться. Если точность не указана для типа/подтипа элемента, текущая точность будет
	/// используется.
	/// </summary>
	/// <param name="units">Единицы измерения вызываемого файла</param>
	/// <param name="internalUnitType">Тип внутренних единиц измерения</param>
	/// <param name="value">Значение во внутренних блоках revit.</param>
	/// <returns></returns>
	public string Format(Units units, InternalUnitType internalUnitType, double value)
	{
		// A null accuracy lets the version-specific code use the document's current precision.
		return Format(units, internalUnitType, value, null);
	}
	/// <summary>
	/// Ковертирует значение из внутренних единиц Revit в видимые пользователю единицы измерния
	/// и возвращает форматированную сроку для вывода пользователю.
	/// Текущее значение из выбранных вкачестве отображаемых значений будет использоваться для конвертации.
	/// Если конвертируемое значение отображается в пременяемом нами виде или по умолчанию то это и будет использованно.
	/// </summary>
	/// <param name="units">Единицы измерения вызываемого файла</param>
	/// <param name="internalUnitType">Тип внутренних единиц измерения</param>
	/// <param name="value">Значение во внутренних блоках revit.</param>
	/// <param name="accuracy">Точность, с которой будет выведено значение</param>
	/// <returns></returns>
	public string Format(Units units, InternalUnitType internalUnitType, double value, double? accuracy)
	{
		if(internalUnitType.Equals(InternalUnitType.IntegerType))
		{
			// Accuracy is ignored for whole numbers; the value is rounded and printed without
			// separators or unit symbol.
			return System.Convert.ToInt32(Math.Round(value)).ToString();
		}
		else
		{
			return _implementation.Format(units, internalUnitType, value, accuracy);
		}
	}
	/// <summary>
	/// Создает TopographySurface по списку поверхностей
	/// с возможностью регулировки точности
	/// </summary>
	/// <param name="doc">Текущий документ</param>
	/// <param name="faces">Список с Faces</param>
	/// <param name="levelOfAccuracy">Точность</param>
	/// <returns></returns>
	public TopographySurface TopoFromFaces(Document doc, List<Face> faces, double levelOfAccuracy)
	{
		// The version-specific code both builds the surface and decides how levelOfAccuracy thins
		// the points.
		return _implementation.TopoFromFaces(doc, faces, levelOfAccuracy);
	}
	/// <summary>
	/// Получить лист поверхностей для Топографии
	/// </summary>
	/// <param name="el">Внутренний элемент</param>
	/// <param name="op">Настройки</param>
	/// <param name="tr">Трансформация матриц</param>
	/// <returns></returns>
	public List<Face> GetTopFaces(Element el, Options op, Transform tr)
	{
		return _implementation.GetTopFaces(el, op, tr);
	}
	/// <summary>
	/// Метод выдает InternalUnitType для параметра
	/// </summary>
	/// <param name="parameter">Параметр конкретного элемента</param>
	/// <returns>Тип внутренних единиц измерения</returns>
	public InternalUnitType GetInternalUnitType(Parameter parameter)
	{
		return _implementation.GetInternalUnitType(parameter);
	}
	/// <summary>
	/// Метод выдает InternalUnitType для параметра
	/// </summary>
	/// <param name="definition">Параметр конкретного элемента</param>
	/// <returns>Тип внутренних единиц измерения</returns>
	public InternalUnitType GetInternalUnitType(Definition definition)
	{
		return _implementation.GetInternalUnitType(definition);
	}
	/// <summary>
	/// Ковертирует текст в внутренние единиц Revit
	/// </summary>
	/// <param name="doc">Текущий документ</param>
	/// <param name="src">Входящий текст</param>
	/// <param name="result">Переменная, куда будет сохранено значение </param>
	/// <returns></returns>
	public bool TryParseBig(Document doc, string src, ref double result)
	{
		// The validator has no unit conversion of its own; it uses the delegate assigned below.
		var Validator = new ValidatorForBigValues.Validator();
		Units u = doc.GetUnits();
		// Read before the first parse attempt, although it is used only by the fallback.
		CurrentLengthUnit CurUnitForLength = _implementation.GetCurrentUnitForLength(u);

		// Binds the version-specific length conversion, so the fallback converts the same way as
		// the rest of this instance.
		Validator.ConvertMet = _implementation.Convert;

		// The standard length parser runs first; the validator is reached only when it rejects the
		// text.
		if(_implementation.TryParse(src, u, InternalUnitType.Length, ref result))
		{
			return true;
		}
		else
		{
			// The result from the failed first attempt is replaced by whatever the validator
			// writes.
			return Validator.TryParse(doc, u, src, CurUnitForLength, out result);
		}
	}
	/// <summary>
	/// Форматирует внутрение данные в пользовательские
	/// </summary>
	/// <param name="doc">Текущий документ</param>
	/// <param name="src">Входирщий текст</param>
	/// <returns></returns>
	public string FormatBig(Document doc, double src)
	{
		// Unit, precision and symbol are all read from the same Units object, so the output
		// matches the document's length settings.
		Units u = doc.GetUnits();
		CurrentLengthUnit CurUnitForLength = _implementation.GetCurrentUnitForLength(u);
		double accuracy = _implementation.GetCurrentUnitAccuracy(u);
		CurrentUnitSymbol unitSymbol = _implementation.GetCurrentUnitSymbolForLength(u);

		return new ValidatorForBigValues.Validator
		{
			ConvertMet = _implementation.Convert
		}
		.Format(doc, u, src, CurUnitForLength, accuracy, unitSymbol);
	}
	/// <summary>
	/// Выводит текущую единицу измерения для длинны (Работает только в используемых версиях )
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns>Текущую единицу измерения в виде строки</returns>
	public string GetCurrentUnitForLength(Units units)
	{
		// Returns the enum member's name, so the text depends on the member names in the
		// version-specific code.
		return _implementation.GetCurrentUnitForLength(units).ToString();
	}
}
