using System;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorFactoryNS
{
    /// <inheritdoc />
    class FinishTopoCreatorFactory : IFinishTopoCreatorFactory
    {
        /// <inheritdoc />
        public IFinishTopoCreator Get(TopoElemType type)
        {
            // Invalid maps to null rather than an exception, so callers must check for null. Any
            // value not listed here throws.
            return type switch
            {
                TopoElemType.TopographySurface => IoCContainer.ResolveMain<ITopographyFinishTopoCreator>(),
                TopoElemType.Toposolid => IoCContainer.ResolveMain<IToposolidFinishTopoCreator>(),
                TopoElemType.Invalid => null,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };
        }
    }
}
