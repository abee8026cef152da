/*
 * Copies parameter values from one element to another. Source parameters that hold a value and are
 * not named in the exclusion list are matched on the target: shared ones by GUID, the rest by
 * BuiltInParameter. Both lookups use tables built once from the target. A value is written only
 * when the target parameter exists, has the same storage type and is writable. Anything unmatched
 * is skipped silently.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ParameterValueCopier : IParameterCopier
{

    public void CopyParameters(Element initial, Element copied, IList<BuiltInParameter> toCopy)
    {

        var parameters = initial.Parameters.Cast<Parameter>();

        // Despite its name, toCopy lists built-in parameters to leave out: a match in
        // isExcludedParameter drops that parameter here.
        var elementParams = parameters
            .Where(parameter => parameter.HasValue)
            .Where(parameter => !isExcludedParameter(parameter, toCopy))
            .ToList();


        // Built from the target element and listing only non-shared built-in parameters that
        // already hold a value, so a target parameter with no value never receives one.
        Dictionary<BuiltInParameter, Autodesk.Revit.DB.Parameter> originalParams = getBuiltInParameters(copied);

        // ToDictionary throws ArgumentException if two target parameters share a key, a GUID here
        // and likewise a BuiltInParameter in the table above.
        Dictionary<Guid, Autodesk.Revit.DB.Parameter> sharedParameters = getSharedParameters(copied);

        foreach (var elementParam in elementParams)
        {

            // The type pattern also rejects a null lookup result, so missing matches are skipped
            // without error.
            if (GetParameterClonable(elementParam, sharedParameters, originalParams) is Parameter copy && copy.StorageType == elementParam.StorageType && !copy.IsReadOnly)
            {
                // StorageType.None matches no case, so such parameters are not written.
                switch (elementParam.StorageType)
                {
                    case StorageType.Integer:
                        copy.Set(elementParam.AsInteger());
                        break;

                    case StorageType.Double:
                        copy.Set(elementParam.AsDouble());
                        break;

                    case StorageType.String:
                        copy.Set(elementParam.AsString());
                        break;

                    case StorageType.ElementId:
                        copy.Set(elementParam.AsElementId());
                        break;
                }                    
            }
        }
    }

    /// <summary>
    /// A parameter without an InternalDefinition cannot be named in the list, so it is never
    /// excluded.
    /// </summary>
    private bool isExcludedParameter(Parameter param, IList<BuiltInParameter> toCopy)
    {
        if (!(param.Definition is InternalDefinition definition))
        {
            return false;
        }
        return toCopy.Contains(definition.BuiltInParameter);
    }

    private Parameter GetParameterClonable(Parameter param, Dictionary<Guid, Autodesk.Revit.DB.Parameter> sharedParameters, Dictionary<BuiltInParameter, Autodesk.Revit.DB.Parameter> originalParams)
    {
        if (param.IsShared)
        {
            return getSharedParameter(param, sharedParameters);
        }
        else
        {
            return getBuiltInParameter(param, originalParams);
        }
    }

    /// <summary>
    /// A project parameter has an InternalDefinition with BuiltInParameter.INVALID, which the
    /// target table filters out, so this returns null and such parameters are not copied.
    /// </summary>
    private Autodesk.Revit.DB.Parameter getBuiltInParameter(Autodesk.Revit.DB.Parameter param, Dictionary<BuiltInParameter, Parameter> originalParams)
    {

        if (!(param.Definition is InternalDefinition definition))
        {
            return null;
        }
        if (!originalParams.ContainsKey(definition.BuiltInParameter))
        {
            return null;
        }
        return originalParams[definition.BuiltInParameter];
    }

    private Parameter getSharedParameter(Autodesk.Revit.DB.Parameter param, Dictionary<Guid, Autodesk.Revit.DB.Parameter> clonnableSharedParameters)
    {
        if (!clonnableSharedParameters.ContainsKey(param.GUID))
        {
            return null;
        };
        return clonnableSharedParameters[param.GUID];
    }


    /// <summary>
    /// Despite the argument name, CopyParameters passes the target element here; shared parameters
    /// with an empty GUID are dropped.
    /// </summary>
    private Dictionary<Guid, Autodesk.Revit.DB.Parameter> getSharedParameters(Element initialElement)
    {
        return initialElement
            .Parameters
            .Cast<Autodesk.Revit.DB.Parameter>()
            .Where(parameter => parameter.IsShared)
            .Where(parameter => parameter.GUID != Guid.Empty)
            .ToDictionary(parameter => parameter.GUID, parameter => parameter);
    }

    private Dictionary<BuiltInParameter, Autodesk.Revit.DB.Parameter> getBuiltInParameters(Element element)
    {
        return element
            .Parameters
            .Cast<Autodesk.Revit.DB.Parameter>()
            .Where(parameter => !parameter.IsShared)
            .Where(parameter => parameter.Definition is InternalDefinition)
            .Where(parameter => ((InternalDefinition)parameter.Definition).BuiltInParameter != BuiltInParameter.INVALID)
            .Where(parameter => parameter.HasValue)
            .ToDictionary(parameter => ((InternalDefinition)parameter.Definition).BuiltInParameter, parameter => parameter);
    }

}
