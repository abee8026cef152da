/*
 * Has a single Copy call that takes a source element, a destination element and a list of
 * BuiltInParameter values given as exceptions.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ParametersCopierNS
{
    internal interface IParametersCopierWithShared
    {
        void Copy ( Element sourceElement , Element destinationElement ,
                    IList<BuiltInParameter> exceptBuiltInParameters );
    }
}
