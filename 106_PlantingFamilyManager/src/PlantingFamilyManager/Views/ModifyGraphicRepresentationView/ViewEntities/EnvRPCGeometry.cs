/*
 * Represents an RPC entry in the geometry list, adding only the RPC id to the base entry.
 * EnvFamilyGeometriesForCombine marks such an entry IsRPC and names it from NewExtensionFullName.
 */
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using System;
using System.ComponentModel;


namespace PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities
{
    public class EnvRPCGeometry : EnvViewGeometryEntity , INotifyPropertyChanged
    {
        public EnvRPCGeometry()
        {
            PlantingGeometryGuid = Guid.NewGuid();
        }

        private string _rpcId;

        /// <summary>
        /// RPC标识Id
        /// </summary>
        public string RpcId
        {
            get { return _rpcId; }
            set { _rpcId = value; }
        }
    }
}
