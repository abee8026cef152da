/*
 * Copies parameter values and per-view graphic overrides from one Revit element onto another. The
 * entry method takes (to, from) and returns at once when both share an id. Otherwise it stores the
 * target's document, copies the parameters and then copies the overrides. The override pass reads
 * that stored document to collect every non-template view, so the document must be set first.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Копирование параметров и переопределений графики с одного элемента на другой
/// </summary>
internal sealed class OverrideCopier : IElementPairHandler
{
    private Document _document;
    public OverrideCopier()
    {
    }

    public void __nd33408847a215f3f5e9caefa(Element to, Element from)
    {
        if (to.Id.Equals(from.Id)) {
            return;
        }

        _document = to.Document;
        SetParametersFromFromElemntToElement(from, to);
        SetOverrideGraphicsSettings(from, to);
    }

    private void SetOverrideGraphicsSettings(Element from, Element to)
    {
        foreach (var view in GetViews()) {
            SetOverrideGraphicsSettings(view, from, to);
        }
    }

    private void SetOverrideGraphicsSettings(View view, Element from, Element to)
    {
        if (!view.AreGraphicsOverridesAllowed()) {
            return;
        }
        // Views that return no override settings for the source element are left unchanged.
        var settings = view.GetElementOverrides(from.Id);
        if (ReferenceEquals(settings, null)) {
            return;
        }

        view.SetElementOverrides(to.Id, settings);
    }

    private IList<View> GetViews()
    {
        return new FilteredElementCollector(_document)
            .OfClass(typeof(View))
            .Cast<View>()
            .Where(i=>(!i.IsTemplate))
            .ToList();
    }

    private void SetParametersFromFromElemntToElement(Element from, Element to)
    {
        IList<Parameter> fromParameters = GetParameters(from);
        SetParameters(to, fromParameters);
    }

    private void SetParameters(Element to, IList<Parameter> fromParameters)
    {
        foreach (Parameter fromParameter in fromParameters) {
            // Each parameter is set on its own; an exception from one is swallowed so the
            // remaining parameters are still copied.
            try {
                SetValue(to, fromParameter);
            }
            catch (Exception) {
            }
        }
    }

    private void SetValue(Element to, Parameter fromParameter)
    {
        // The target parameter is found by the source's Definition, so only parameters the target
        // also has are copied; when it is missing, nothing changes.
        var toParameter = to.get_Parameter(fromParameter.Definition);
        if (ReferenceEquals(toParameter, null)) {
            return;
        }
        // The value is read from the source with the accessor that matches the target's storage
        // type. StorageType.None copies nothing, and any other unlisted type throws, which
        // SetParameters swallows.
        switch(toParameter.StorageType) {
            case StorageType.Integer:
                var intValue = fromParameter.AsInteger();
                toParameter.Set(intValue);
                break;
            case StorageType.Double:
                var doubleValue = fromParameter.AsDouble();
                toParameter.Set(doubleValue);
                break;
            case StorageType.String:
                var stringValue = fromParameter.AsString();
                toParameter.Set(stringValue);
                break;
            case StorageType.ElementId:
                var idValue = fromParameter.AsElementId();
                toParameter.Set(idValue);
                break;
            case StorageType.None:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private IList<Parameter> GetParameters(Element from)
    {
        return from.Parameters
            .Cast<Parameter>()
            .ToList();
    }
}
