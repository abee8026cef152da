using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using System;
using System.Collections.Generic;

/// <summary>
/// Allowed curve sequences for JSON alignment data, grouped as ordered type lists.
/// </summary>
internal static class JsonTypeRegistry
{
    /// <summary>
    /// Возможные последовательности кривых
    /// 1 - [Line]
    /// 2 - [Arc]
    /// 3 - [Spiral, Arc, Spiral]
    /// </summary>
    public static List<List<Type>> TypeGroups = new List<List<Type>>()
    {
        new List<Type>() {
            // Order inside each group matters: the spiral group is spiral, circle, spiral.
            typeof(JSONLine)
        },
        new List<Type>() {
            typeof(JSONCircle)
        },
        new List<Type>() {
            typeof(JSONSpiral),
            typeof(JSONCircle),
            typeof(JSONSpiral)
        }
    };

    /// <summary>
    /// Возможные одиночные кривые
    /// 1 - [Line]
    /// </summary>
    public static List<Type> SingleTypes = new List<Type>()
    {
        typeof(JSONLine)
    };

}
