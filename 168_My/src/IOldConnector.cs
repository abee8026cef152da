using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ValidatorForBigValues.Enums;
using clLengthUnit = ValidatorForBigValues.Modules.clLengthUnit;

using System;
using System.Collections.Generic;

/// <summary>
/// Описывает методы для работы с единицами измерения и топографией, общие для старых и последних версий Ревита,
/// для беспрепятственного запуска расширений
/// </summary>
public interface iOldConnector
{
	/// <summary>
	/// Конвертирует данные из внутренней системы Revit в функциональные единицы измерения (Значение double)
	/// </summary>
	/// <param name="doc">Текущий документ</param>
	/// <param name="val">Входящее значение</param>
	/// <param name="internalUnitType">Тип внутренних единиц измерения</param>
	/// <returns>Возвращает исходящее значение double</returns>
	double ConvertFromInternalUnits(Document doc, double val, InternalUnitType internalUnitType = InternalUnitType.Length);
	/// <summary>
	/// Преобразует данные из функциональных единиц в внутренние единицы измерения Revit (Значения double)
	/// </summary>
	/// <param name="doc">Текущий документ</param>
	/// <param name="val">Входящее значение</param>
	/// <param name="internalUnitType">Тип внутренних единиц измерения</param>
	/// <returns>Возвращает исходящее значение double</returns>
	double ConvertToInternalUnits(Document doc, double val, InternalUnitType internalUnitType = InternalUnitType.Length);
	/// <summary>
	/// Выдает текущие единицы отображения измерения
	/// </summary>
	/// <param name="u">Единицы измерения текущего документа</param>
	/// <returns>Длину в текущих единицах измерения documents</returns>
	clLengthUnit GetLengthDisplayUnits(Units u);
	/// <summary>
	/// Выполняет конвертацию значения в текущие едниицы измерения
	/// </summary>
	/// <param name="value">Количество единиц измерения</param>
	/// <param name="currentDisplayUnit">Текущий тип единицы измерения</param>
	/// <param name="desiredDisplayUnit">Ожидаемый тип единицы измерения</param>
	/// <returns></returns>
	double Convert(double value, clLengthUnit currentDisplayUnit, clLengthUnit desiredDisplayUnit);
	/// <summary>
	/// Конвертирует текст в пользовательский формат
	/// </summary>
	/// <param name="text">Входящий текст</param>
	/// <param name="_units">Единицы измерения вызываемого файла</param>
	/// <param name="internalUnitType">Тип значения внутренних единиц измерения</param>
	/// <returns>Исходящий текст в формате пользователя</returns>
	string ChangeTextToExternalUnitFormat(string text, Units _units, InternalUnitType internalUnitType);
	/// <summary>
	/// Метод выдает InternalUnitType для параметра
	/// </summary>
	/// <param name="parameter">Параметр конкретного элемента</param>
	/// <returns>Тип внутрених единиц измерения</returns>
	InternalUnitType GetInternalUnitType(Parameter parameter);
	/// <summary>
	/// Метод выдает InternalUnitType для параметра
	/// </summary>
	/// <param name="definition">Параметр конкретного элемента</param>
	/// <returns>Тип внутрених единиц измерения</returns>
	InternalUnitType GetInternalUnitType(Definition definition);
	/// <summary>
	/// Создает TopographySurface по списку поверхностей
	/// с возможностью регулировки точности
	/// </summary>
	/// <param name="doc">Текущий документ</param>
	/// <param name="faces">Список с Faces</param>
	/// <param name="levelOfAccuracy">Точность</param>
	/// <returns></returns>
	TopographySurface TopoFromFaces(Document doc, List<Autodesk.Revit.DB.Face> faces, double levelOfAccuracy);
	/// <summary>
	/// Пытается преобразовать строку, представляющую значение, предоставленное пользователем, в значение в системе
	/// внутренний блок.
	/// </summary>
	/// <param name="text">Текст для разбора.</param>
	/// <param name="units">Единицы измерения вызываемого файла</param>
	/// <param name="internalUnitType">Тип внутренних единиц измерения</param>
	/// <param name="value">Переменная, куда будет сохранено значение в внутр. единицах</param>
	/// <returns></returns>
	bool TryParse(string text, Units units, InternalUnitType internalUnitType, ref double value);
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
	string Format(Units units, InternalUnitType internalUnitType, double value, double? accuracy = null);
	/// <summary>
	/// Получить лист поверхностей для Топографии
	/// </summary>
	/// <param name="el">Внутранняя переменная</param>
	/// <param name="op">Настройки</param>
	/// <param name="tr">Трансформация матриц</param>
	/// <returns></returns>
	List<Autodesk.Revit.DB.Face> GetTopFaces(Element el, Options op, Transform tr);
	/// <summary>
	/// Выводит текущую единицу измерения длинны (в используемых версиях)
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	CurrentLengthUnit GetCurrentUnitForLength(Units units);
	/// <summary>
	/// Выводит текущий символ единицы длины текущего документа
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	CurrentUnitSymbol GetCurrentUnitSymbolForLength(Units units);
	/// <summary>
	/// Выводит текущую точнсть единиц длины
	/// </summary>
	/// <param name="units">Единицы измерения текущего документа</param>
	/// <returns></returns>
	double GetCurrentUnitAccuracy(Units units);
}
