/*
 * Selects the failure preprocessor for a kind of topo element. Both preprocessors are injected
 * through the constructor and kept for the factory's lifetime, so Get returns one of the same two
 * instances on every call rather than building a new one. Topography maps to the topo
 * preprocessor, Toposolid maps to the toposolid one, and any other value throws.
 */
using System;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.FailureProssorFactoryNS
{
    internal class FailureProcessorFactory : IFailureProcessorFactory
    {
		private readonly ITopoFailurePreProccesors _topoFailurePreProccesors;
		private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;

		public FailureProcessorFactory(ITopoFailurePreProccesors topoFailurePreProccesors, IToposolidFailurePreProcessor toposolidFailurePreProcessor)
        {
			_topoFailurePreProccesors = topoFailurePreProccesors;
			_toposolidFailurePreProcessor = toposolidFailurePreProcessor;
		}

        public ITopoElemFailurePreprocessor Get(TopoElemType type)
        {
            switch (type)
            {
                case TopoElemType.Topography:
                    return _topoFailurePreProccesors;

                case TopoElemType.Toposolid:
                    return _toposolidFailurePreProcessor;

                // Any value other than the two handled cases ends here, including an integer cast
                // to TopoElemType that the enum does not declare.
                default:
                    throw new ArgumentOutOfRangeException("TopoElemType", type, null);
            }
        }
    }
}
