using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

/// <summary>
/// Defines an interface for working with various units and geometric operations in Revit.
/// </summary>
public interface iOldConnector
{
    /// <summary>
    /// Converts a value from Revit's internal units to the desired unit type.
    /// </summary>
    /// <param name="doc">The Revit document.</param>
    /// <param name="val">The value to convert.</param>
    /// <param name="internalUnitType">The type of internal unit (e.g., Length).</param>
    /// <returns>The value converted to the desired unit type.</returns>
    double ConvertFromInternalUnits(Document doc, double val, InternalUnitType internalUnitType = InternalUnitType.Length);

    /// <summary>
    /// Converts a value to Revit's internal units from the desired unit type.
    /// </summary>
    /// <param name="doc">The Revit document.</param>
    /// <param name="val">The value to convert.</param>
    /// <param name="internalUnitType">The type of internal unit (e.g., Length).</param>
    /// <returns>The value converted to Revit's internal units.</returns>
    double ConvertToInternalUnits(Document doc, double val, InternalUnitType internalUnitType = InternalUnitType.Length);

    /// <summary>
    /// Retrieves the Revit units for length.
    /// </summary>
    /// <param name="u">The Revit units.</param>
    /// <returns>An enumeration value representing the Revit unit for length.</returns>
    clLengthUnit GetLengthDisplayUnits(Units u);

    /// <summary>
    /// Converts a value from Revit's internal units to other units.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="currentDisplayUnit">Revit's current display unit.</param>
    /// <param name="desiredDisplayUnit">The desired unit type for display.</param>
    /// <returns>The value converted to the desired unit type.</returns>
    double Convert(double value, clLengthUnit currentDisplayUnit, clLengthUnit desiredDisplayUnit);

    /// <summary>
    /// Converts the format of a string following Revit's units to a change that uses a period as a decimal separator and removes any English structure units.
    /// </summary>
    /// <param name="text">The string to be modified.</param>
    /// <param name="units">The revit units.</param>
    /// <param name="internalUnitType">The type of internal unit (e.g., Length).</param>
    /// <returns>The modified string.</returns>
    string ChangeTextToExternalUnitFormat(string text, Units units, InternalUnitType internalUnitType);

    /// <summary>
    /// Attempts to parse the value of a string according to Revit's units and convert it to Revit's internal units.
    /// </summary>
    /// <param name="text">The string containing the value to parse.</param>
    /// <param name="units">The Revit units.</param>
    /// <param name="internalUnitType">The type of internal unit (e.g., Length).</param>
    /// <param name="value">The converted value.</param>
    /// <returns>True if the parsing was successful; otherwise, False.</returns>
    bool TryParse(string text, Units units, InternalUnitType internalUnitType, ref double value);

    /// <summary>
    /// Formats the value of a string according to Revit's units, appends Revit's unit display symbol, and creates the string.
    /// </summary>
    /// <param name="units">The Revit units.</param>
    /// <param name="internalUnitType">The type of internal unit (e.g., Length).</param>
    /// <param name="value">The string containing the value to format.</param>
    /// <param name="accuracy">The accuracy of Revit's current display unit. Set not to specify a value.</param>
    /// <returns>The formatted string.</returns>
    string Format(Units units, InternalUnitType internalUnitType, double value, double? accuracy = null);

    /// <summary>
    /// Retrieves the Revit internal unit type from the definition of the Revit parameter.
    /// </summary>
    /// <param name="parameter">The Revit parameter.</param>
    /// <returns>An enumeration value representing the Revit internal unit type.</returns>
    InternalUnitType GetInternalUnitType(Parameter parameter);

    /// <summary>
    /// Retrieves the Revit internal unit type from the parameter definition.
    /// </summary>
    /// <param name="definition">The definition of the Revit parameter.</param>
    /// <returns>An enumeration value representing the Revit internal unit type.</returns>
    InternalUnitType GetInternalUnitType(Definition definition);

    /// <summary>
    /// Creates a TopographySurface object from a list of faces.
    /// </summary>
    /// <param name="doc">The Revit document.</param>
    /// <param name="faces">The list of faces.</param>
    /// <param name="levelOfAccuracy">The level of accuracy.</param>
    /// <returns>The created TopographySurface object.</returns>
    TopographySurface TopoFromFaces(Document doc, List<Face> faces, double levelOfAccuracy);

    /// <summary>
    /// Retrieves the faces that make up the top surface of an element.
    /// </summary>
    /// <param name="el">The element.</param>
    /// <param name="op">The geometry options.</param>
    /// <param name="tr">The transformation.</param>
    /// <returns>The list of top faces.</returns>
    List<Face> GetTopFaces(Element el, Options op, Transform tr);

    /// <summary>
    /// Retrieves the current Revit unit used for length.
    /// </summary>
    /// <param name="units">The Revit units.</param>
    /// <returns>The current Revit unit for length.</returns>
    CurrentLengthUnit GetCurrentUnitForLength(Units units);

    /// <summary>
    /// Retrieves the current unit symbol for length according to Revit units.
    /// </summary>
    /// <param name="units">The Revit units.</param>
    /// <returns>The current unit symbol for length.</returns>
    CurrentUnitSymbol GetCurrentUnitSymbolForLength(Units units);

    /// <summary>
    /// Retrieves the current unit accuracy according to Revit units.
    /// </summary>
    /// <param name="units">The Revit units.</param>
    /// <returns>The current unit accuracy.</returns>
    double GetCurrentUnitAccuracy(Units units);
}
