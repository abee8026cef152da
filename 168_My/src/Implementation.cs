using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ValidatorForBigValues.Enums;
using clLengthUnit = ValidatorForBigValues.Modules.clLengthUnit;

/// <summary>
/// Реализует проверенные методы для 2018-2020 версий ревита
/// </summary>
public class clImpliment20 : iOldConnector
{
	/// <summary>
	/// Holds no state; every member forwards to the 2018-2020 functions.
	/// </summary>
	public clImpliment20()
	{ }
	/// <summary>
	/// Конвертирует данные из внутренней системы Revit в функциональные единицы измерения (Значение double)
	/// </summary>
	/// <param name="doc">Текущий документ</param>
	/// <param name="val">Входящее значение</param>
	/// <param name="internalUnitType">Тип внутренних единиц измерения</param>
	/// <returns>Возвращает исходящее значение double</returns>
	public double ConvertFromInternalUnits(Document doc, double val, InternalUnitType internalUnitType = InternalUnitType.Length)
	{
		// The enum travels as its int value, so its numbering must match what the version-specific
		// functions expect.
		return clFunction20.ConvertFromInternalUnits(doc, val, (int)internalUnitType);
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
		return clFunction20.ConvertToInternalUnits(doc, val, (int)internalUnitType);
	}
	/// <summary>
	/// Выдает текущие единицы отображения измерения
	/// </summary>
	/// <param name="u">Единицы измерения текущего документа</param>
	/// <returns>Длину в текущих единицах измерения documents</returns>
	public clLengthUnit GetLengthDisplayUnits(Units u)
	{
		return clFunction20.GetLengthDisplayUnits(u);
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
		return clFunction20.Convert(value, currentDisplayUnit, desiredDisplayUnit);
	}
	/// <summary>
	/// Конвертирует текст в пользовательский формат
	/// </summary>
	/// <param name="text">Входящий текст</param>
	/// <param name="_units">Единицы измерения вызываемого файла</param>
	/// <param name="internalUnitType">Тип значения внутренних единиц измерения</param>
	/// <returns>Исходящий текст в формате пользователя</returns>
	public string ChangeTextToExternalUnitFormat(string text, Units _units, InternalUnitType internalUnitType)
	{
		return clFunction20.ChangeTextToExternalUnitFormat(text, _units, (int)internalUnitType);
	}
	/// <summary>
	/// Метод выдает InternalUnitType для параметра
	/// </summary>
	/// <param name="parameter">Параметр конкретного элемента</param>
	/// <returns>Тип внутренних единиц измерения</returns>
	public InternalUnitType GetInternalUnitType(Parameter parameter)
	{
		return clFunction20.GetInternalUnitType(parameter);
	}
	/// <summary>
	/// Метод выдает InternalUnitType для параметра
	/// </summary>
	/// <param name="definition">Параметр конкретного элемента</param>
	/// <returns>Тип внутренних единиц измерения</returns>
	public InternalUnitType GetInternalUnitType(Definition definition)
	{
		return clFunction20.GetInternalUnitType(definition);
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
		return clFunction20.TopoFromFaces(doc, faces, levelOfAccuracy);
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
	bool iOldConnector.TryParse(string text, Units units, InternalUnitType internalUnitType, ref double value)
	{
		// Explicit interface implementation: callable only through iOldConnector, which is how
		// clOldConnector holds it.
		return clFunction20.TryParse(text, units, (int)internalUnitType, ref value);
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
	/// <param name="accuracy">Точность</param>
	/// <returns></returns>
	string iOldConnector.Format(Units units, InternalUnitType internalUnitType, double value, double? accuracy = null)
	{
		// Also reachable only through iOldConnector; the default accuracy of null applies only
		// when called through the interface.
		return clFunction20.Format(units, (int)internalUnitType, value, accuracy);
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
		// Cast throws InvalidCastException if any returned item is not a Face; ToList gives the
		// caller a new list it may change freely.
		return ((IEnumerable<Face>)clFunction20.GetTopFaces(el, op, tr)).Cast<Face>().ToList();
	}
	/// <summary>
	/// Выводит текущую единицу длины измерения в текущем документе
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	public CurrentLengthUnit GetCurrentUnitForLength(Units units)
	{
		return clFunction20.GetCurrentUnitForLength(units);
	}
	/// <summary>
	/// Выводит текущий символ единицы длины текущего документа
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	public CurrentUnitSymbol GetCurrentUnitSymbolForLength(Units units)
	{
		return clFunction20.GetCurrentUnitSymbolForLength(units);
	}
	/// <summary>
	/// Выводит текущую точность единиц длины документа
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	public double GetCurrentUnitAccuracy(Units units)
	{
		return clFunction20.GetCurrentUnitAccuracy(units);
	}
}
/// <summary>
/// Реализует проверенные методы для 2021 версии ревита и для неизвестных версий
/// </summary>
public class clImpliment21 : iOldConnector
{
	/// <summary>
	/// Holds no state; also serves releases the connector does not recognise.
	/// </summary>
	public clImpliment21()
	{ }
	/// <summary>
	/// Конвертирует данные из внутренней системы Revit в функциональные единицы измерения (Значение double)
	/// </summary>
	/// <param name="doc">Текущий документ</param>
	/// <param name="val">Входящее значение</param>
	/// <param name="internalUnitType">Тип внутренних единиц измерения</param>
	/// <returns>Возвращает исходящее значение double</returns>
	public double ConvertFromInternalUnits(Document doc, double val, InternalUnitType internalUnitType = InternalUnitType.Length)
	{
		// The enum travels as its int value, so its numbering must match what the 2021 functions
		// expect.
		return clFunction21.ConvertFromInternalUnits(doc, val, (int)internalUnitType);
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
		return clFunction21.ConvertToInternalUnits(doc, val, (int)internalUnitType);
	}
	/// <summary>
	/// Выдает текущие единицы отображения измерения
	/// </summary>
	/// <param name="u">Единицы измерения текущего документа</param>
	/// <returns>Длину в текущих единицах измерения documents</returns>
	public clLengthUnit GetLengthDisplayUnits(Units u)
	{
		return clFunction21.GetLengthDisplayUnits(u);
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
		return clFunction21.Convert(value, currentDisplayUnit, desiredDisplayUnit);
	}
	/// <summary>
	/// Конвертирует текст в пользовательский формат
	/// </summary>
	/// <param name="text">Входящий текст</param>
	/// <param name="_units">Единицы измерения вызываемого файла</param>
	/// <param name="internalUnitType">Тип значения внутренних единиц измерения</param>
	/// <returns>Исходящий текст в формате пользователя</returns>
	public string ChangeTextToExternalUnitFormat(string text, Units _units, InternalUnitType internalUnitType)
	{
		return clFunction21.ChangeTextToExternalUnitFormat(text, _units, (int)internalUnitType);
	}
	/// <summary>
	/// Метод выдает InternalUnitType для параметра
	/// </summary>
	/// <param name="parameter">Параметр конкретного элемента</param>
	/// <returns>Тип внутренних единиц измерения</returns>
	public InternalUnitType GetInternalUnitType(Parameter parameter)
	{
		return clFunction21.GetInternalUnitType(parameter);
	}
	/// <summary>
	/// Метод выдает InternalUnitType для параметра
	/// </summary>
	/// <param name="definition">Параметр конкретного элемента</param>
	/// <returns>Тип внутренних единиц измерения</returns>
	public InternalUnitType GetInternalUnitType(Definition definition)
	{
		return clFunction21.GetInternalUnitType(definition);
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
		return clFunction21.TopoFromFaces(doc, faces, levelOfAccuracy);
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
	bool iOldConnector.TryParse(string text, Units units, InternalUnitType internalUnitType, ref double value)
	{
		// Explicit interface implementation: callable only through iOldConnector.
		return clFunction21.TryParse(text, units, (int)internalUnitType, ref value);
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
	/// <param name="accuracy">Точность</param>
	/// <returns></returns>
	string iOldConnector.Format(Units units, InternalUnitType internalUnitType, double value, double? accuracy = null)
	{
		// Also reachable only through iOldConnector; the default accuracy of null applies only
		// when called through the interface.
		return clFunction21.Format(units, (int)internalUnitType, value, accuracy);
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
		// Cast throws InvalidCastException if any returned item is not a Face; ToList gives the
		// caller a new list.
		return ((IEnumerable<Face>)clFunction21.GetTopFaces(el, op, tr)).Cast<Face>().ToList();
	}
	/// <summary>
	/// Выводит текущую единицу длины измерения в текущем документе
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	public CurrentLengthUnit GetCurrentUnitForLength(Units units)
	{
		return clFunction21.GetCurrentUnitForLength(units);
	}
	/// <summary>
	/// Выводит текущий символ единицы длины текущего документа
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	public CurrentUnitSymbol GetCurrentUnitSymbolForLength(Units units)
	{
		return clFunction21.GetCurrentUnitSymbolForLength(units);
	}
	/// <summary>
	/// Выводит текущую точность единиц длины документа
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	public double GetCurrentUnitAccuracy(Units units)
	{
		return clFunction21.GetCurrentUnitAccuracy(units);
	}
}
/// <summary>
/// Реализует проверенные методы для 2022-2024 версий ревита
/// </summary>
public class clImpliment22 : iOldConnector
{
	/// <summary>
	/// Holds no state; every member forwards to the 2022-2024 functions.
	/// </summary>
	public clImpliment22()
	{ }
	/// <summary>
	/// Конвертирует данные из внутренней системы Revit в функциональные единицы измерения (Значение double)
	/// </summary>
	/// <param name="doc">Текущий документ</param>
	/// <param name="val">Входящее значение</param>
	/// <param name="internalUnitType">Тип внутренних единиц измерения</param>
	/// <returns>Возвращает исходящее значение double</returns>
	public double ConvertFromInternalUnits(Document doc, double val, InternalUnitType internalUnitType = InternalUnitType.Length)
	{
		// The enum travels as its int value, so its numbering must match what the 2022 functions
		// expect.
		return clFunction22.ConvertFromInternalUnits(doc, val, (int)internalUnitType);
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
		return clFunction22.ConvertToInternalUnits(doc, val, (int)internalUnitType);
	}
	/// <summary>
	/// Выдает текущие единицы отображения измерения
	/// </summary>
	/// <param name="u">Единицы измерения текущего документа</param>
	/// <returns>Длину в текущих единицах измерения documents</returns>
	public clLengthUnit GetLengthDisplayUnits(Units u)
	{
		return clFunction22.GetLengthDisplayUnits(u);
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
		return clFunction22.Convert(value, currentDisplayUnit, desiredDisplayUnit);
	}
	/// <summary>
	/// Конвертирует текст в пользовательский формат
	/// </summary>
	/// <param name="text">Входящий текст</param>
	/// <param name="_units">Единицы измерения вызываемого файла</param>
	/// <param name="internalUnitType">Тип значения внутренних единиц измерения</param>
	/// <returns>Исходящий текст в формате пользователя</returns>
	public string ChangeTextToExternalUnitFormat(string text, Units _units, InternalUnitType internalUnitType)
	{
		return clFunction22.ChangeTextToExternalUnitFormat(text, _units, (int)internalUnitType);
	}
	/// <summary>
	/// Метод выдает InternalUnitType для параметра
	/// </summary>
	/// <param name="parameter">Параметр конкретного элемента</param>
	/// <returns>Тип внутренних единиц измерения</returns>
	public InternalUnitType GetInternalUnitType(Parameter parameter)
	{
		return clFunction22.GetInternalUnitType(parameter);
	}
	/// <summary>
	/// Метод выдает InternalUnitType для параметра
	/// </summary>
	/// <param name="definition">Параметр конкретного элемента</param>
	/// <returns>Тип внутренних единиц измерения</returns>
	public InternalUnitType GetInternalUnitType(Definition definition)
	{
		return clFunction22.GetInternalUnitType(definition);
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
		return clFunction22.TopoFromFaces(doc, faces, levelOfAccuracy);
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
	bool iOldConnector.TryParse(string text, Units units, InternalUnitType internalUnitType, ref double value)
	{
		// Explicit interface implementation: callable only through iOldConnector.
		return clFunction22.TryParse(text, units, (int)internalUnitType, ref value);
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
	/// <param name="accuracy">Точность</param>
	/// <returns></returns>
	string iOldConnector.Format(Units units, InternalUnitType internalUnitType, double value, double? accuracy = null)
	{
		// Also reachable only through iOldConnector; the default accuracy of null applies only
		// when called through the interface.
		return clFunction22.Format(units, (int)internalUnitType, value, accuracy);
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
		// Cast throws InvalidCastException if any returned item is not a Face; ToList gives the
		// caller a new list.
		return ((IEnumerable<Face>)clFunction22.GetTopFaces(el, op, tr)).Cast<Face>().ToList();
	}
	/// <summary>
	/// Выводит текущую единицу длины измерения в текущем документе
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	public CurrentLengthUnit GetCurrentUnitForLength(Units units)
	{
		return clFunction22.GetCurrentUnitForLength(units);
	}
	/// <summary>
	/// Выводит текущий символ единицы длины текущего документа
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	public CurrentUnitSymbol GetCurrentUnitSymbolForLength(Units units)
	{
		return clFunction22.GetCurrentUnitSymbolForLength(units);
	}
	/// <summary>
	/// Выводит текущую точность единиц длины документа
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	public double GetCurrentUnitAccuracy(Units units)
	{
		return clFunction22.GetCurrentUnitAccuracy(units);
	}
}
