/*
 * Maps a topography element kind to a finish-creator service resolved from the main IoC container:
 * surfaces and toposolids each get their own creator, Invalid yields null, and any other enum
 * value throws ArgumentOutOfRangeException.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorFactoryNS;

using System;
using Common.EnumsNS;
using FinishTopoCreatorNS;
using IoC;

internal class FinishTopoCreatorFactory : IFinishTopoCreatorFactory
{
    public IFinishTopoCreator? Get(TopoElemType type)
    {
        switch (type)
        {
            case TopoElemType.TopographySurface:
                return IoCContainer.ResolveMain<ITopographyFinishTopoCreator>();
            case TopoElemType.Toposolid:
                return IoCContainer.ResolveMain<IToposolidFinishTopoCreator>();
            case TopoElemType.Invalid:
                return null;
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }
}
