/*
 * Copies parameter values from a source element onto matching writable parameters of a destination
 * element. The destination's parameters are indexed once up front, shared ones by GUID and
 * built-in ones by BuiltInParameter. Each source parameter that has a value and is not on the
 * except list is matched through the index for its kind. Its value is copied only when both sides
 * use the same storage type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ParametersCopierNS
{
    internal class ParametersCopierWithShared : IParametersCopierWithShared
    {
        public void Copy(
            Element sourceElement, 
            Element destinationElement, 
            IList<BuiltInParameter> exceptBuiltInParameters)
        {
            // Both indexes leave out read-only parameters, so any match found later can be
            // written.
            Dictionary<BuiltInParameter, Parameter> destinationSystemParams = GetDestinationSystemParams(destinationElement);
            Dictionary<Guid, Parameter> destinationSharedParams = GetSharedDestinationParameters(destinationElement);

            foreach (var parameter in sourceElement.Parameters.Cast<Parameter>())
            {
                // A parameter without a value is skipped, so the destination keeps its current
                // value.
                if (!parameter.HasValue)
                    continue;

                // Only built-in parameters can be excluded. A parameter whose Definition is not an
                // InternalDefinition is never treated as listed.
                if (ContainsInExceptList(parameter, exceptBuiltInParameters))
                    continue;

                Parameter destinationParameter = GetDestinationParameter(parameter, destinationSharedParams, destinationSystemParams);

                if(destinationParameter != null)
                    CopyValue(parameter, destinationParameter);
            }
        }

        private bool ContainsInExceptList(Parameter parameter, IList<BuiltInParameter> exceptBuiltInParameters)
        {
            var internalDef = parameter.Definition as InternalDefinition;

            if (internalDef == null)
                return false;

            return exceptBuiltInParameters.Contains(internalDef.BuiltInParameter);
        }

        private void CopyValue(Parameter sourceParameter, Parameter destinationParameter)
        {
            StorageType sourceParamType = sourceParameter.StorageType;

            // A matching id does not guarantee matching storage. A mismatch is skipped rather than
            // converted, so an Integer source against a Double destination leaves the destination
            // unchanged.
            if (!sourceParamType.Equals(destinationParameter.StorageType))
                return;

            // StorageType.None has no case, so such parameters copy nothing.
            switch (sourceParamType)
            {
                case StorageType.Integer:
                    destinationParameter.Set(sourceParameter.AsInteger());
                    break;
                case StorageType.Double:
                    destinationParameter.Set(sourceParameter.AsDouble());
                    break;
                case StorageType.String:
                    destinationParameter.Set(sourceParameter.AsString());
                    break;
                case StorageType.ElementId:
                    destinationParameter.Set(sourceParameter.AsElementId());
                    break;
            }
        }

        private Parameter GetDestinationParameter(
            Parameter parameter,
            Dictionary<Guid, Parameter> destinationSharedParams,
            Dictionary<BuiltInParameter, Parameter> destinationSystemParams)
        {
            // Shared parameters are looked up by GUID and all others by BuiltInParameter. When the
            // index has no entry this returns null, and Copy skips the parameter.
            if (parameter.IsShared)
            {
                return GetParameterFromShared(parameter, destinationSharedParams);
            }
            else
            {
                return GetParameterFromSystem(parameter, destinationSystemParams);
            }
        }

        private Parameter GetParameterFromSystem(Parameter parameter, Dictionary<BuiltInParameter, Parameter> destinationSystemParams)
        {
            var internalDef = parameter.Definition as InternalDefinition;
            // A definition that is not an InternalDefinition has no BuiltInParameter to look up.
            if (internalDef == null)
                return null;

            if (!destinationSystemParams.ContainsKey(internalDef.BuiltInParameter))
                return null;

            return destinationSystemParams[internalDef.BuiltInParameter];
        }

        private Parameter GetParameterFromShared(Parameter parameter, Dictionary<Guid, Parameter> destinationSharedParams)
        {
            if (!destinationSharedParams.ContainsKey(parameter.GUID))
                return null;

            return destinationSharedParams[parameter.GUID];
        }

        private Dictionary<Guid, Parameter> GetSharedDestinationParameters(Element destinationElement)
        {
            // Keyed by GUID. ToDictionary throws ArgumentException if two writable shared
            // parameters report the same GUID.
            return destinationElement.Parameters.Cast<Parameter>()
                .Where(x => x.IsShared)
                .Where(x => !x.IsReadOnly)
                .ToDictionary(x => x.GUID, x => x);
        }

        private Dictionary<BuiltInParameter, Parameter> GetDestinationSystemParams(Element destinationElement)
        {
            // Keeps writable, non-shared parameters with an InternalDefinition whose
            // BuiltInParameter is not INVALID, so a source parameter reporting INVALID never finds
            // a match. Duplicate keys make ToDictionary throw.
            return destinationElement.Parameters.Cast<Parameter>()
                .Where(x => !x.IsShared)
                .Where(x => !x.IsReadOnly)
                .Where(x => x.Definition is InternalDefinition)
                .Where(x => ((InternalDefinition)x.Definition).BuiltInParameter != BuiltInParameter.INVALID)
                .ToDictionary(x => ((InternalDefinition)x.Definition).BuiltInParameter, x => x);
        }
    }
}
