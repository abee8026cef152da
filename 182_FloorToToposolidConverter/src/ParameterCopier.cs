/*
 * Copies a fixed set of built-in parameters from one element to another. A parameter is skipped
 * when either element lacks it or the two storage types differ. Any exception while setting it is
 * swallowed, so one failing parameter does not stop the rest. Setting values changes the document,
 * so Copy needs an open transaction.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

internal sealed class ParameterCopier : CopierBase
{
    public void Copy(Element source, Element receiver)
    {
        foreach (var paramName in GetCommonParameters())
        {
            Parameter parameterToCopy = source.get_Parameter(paramName);
            if (parameterToCopy == null) continue;
            Parameter parameterReceiver = receiver.get_Parameter(paramName);
            if (parameterReceiver == null) continue;
            try
            {
                TryToCopyParameterValue(parameterToCopy, parameterReceiver);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Builds a new list on each call; several entries are given only as raw built-in parameter
    /// numbers.
    /// </summary>
    private IList<BuiltInParameter> GetCommonParameters()
    {
        var commonBuiltInParameters = new List<BuiltInParameter>()
        {
            BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS,
            (BuiltInParameter)(-1001603),
            (BuiltInParameter)(-1013201),
            (BuiltInParameter)(-1152385),
            BuiltInParameter.ALL_MODEL_MARK,
            BuiltInParameter.PHASE_CREATED,
            BuiltInParameter.PHASE_DEMOLISHED,
            (BuiltInParameter)(-1001007),
            (BuiltInParameter)(-1002053)
        };
        return commonBuiltInParameters;
    }
    private void TryToCopyParameterValue(Parameter parameterToCopy, Parameter parameterReceiver)
    {
        // Guards the typed Set calls below, because each one passes the value read in the source's
        // storage type.
        if (!parameterToCopy.StorageType.Equals(parameterReceiver.StorageType)) return;
        // Storage type None matches no case, so such parameters are left untouched.
        switch (parameterToCopy.StorageType)
        {
            case StorageType.Integer:
                parameterReceiver.Set(parameterToCopy.AsInteger());
                break;
            case StorageType.Double:
                parameterReceiver.Set(parameterToCopy.AsDouble());
                break;
            case StorageType.String:
                parameterReceiver.Set(parameterToCopy.AsString());
                break;
            case StorageType.ElementId:
                parameterReceiver.Set(parameterToCopy.AsElementId());
                break;
        }
    }
}
