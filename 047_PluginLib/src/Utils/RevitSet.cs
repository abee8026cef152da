/*
 * Copies parameter values from a donor element onto another element, matching parameters by
 * definition name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using System;

namespace PluginLib.Utils
{
    public static class RevitSet
    {
        public static void CopyParameters(this Element element, Element donor)
        {
            foreach (Parameter par in donor.Parameters)
            {
                Parameter tpar = element.LookupParameter(par.Definition.Name);
                // Matching is by name rather than id; names the target lacks, and read-only target
                // parameters, are skipped.
                if (tpar == null || tpar.IsReadOnly)
                    continue;
                try
                {
                    switch (par.StorageType)
                    {
                        case StorageType.Double:
                            // Double values are copied except for RBS_FLOW_VOLUME_SUM, which is
                            // skipped.
                            if (par.Id.Equals(new ElementId(BuiltInParameter.RBS_FLOW_VOLUME_SUM))) continue;
                            tpar.Set(par.AsDouble());
                            break;
                        case StorageType.Integer:
                            tpar.Set(par.AsInteger());
                            break;
                        // Every other storage type, ElementId included, is copied through
                        // AsString.
                        default:
                            tpar.Set(par.AsString());
                            break;
                    }

                }
                catch (Exception e)
                {
                    Log.LogError(e, string.Empty);
                }
            }
        }

    }
}
