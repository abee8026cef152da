/*
 * Reads a Rhino .3dm file and returns one clAcadEntity for each top-level block instance (instance
 * reference). Each entity carries only a name: the object's own name when it has one, otherwise
 * the name of the block definition it references.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.DocObjects;
#endregion

namespace DWGR
{
    public class clRhinoParser
    {
        public clRhinoParser()
        {
        }

        public static List<clAcadEntity> GetRhinoEnteties(string filename)
        {
            File3dm rhinoFile = File3dm.Read(filename);

            List<clAcadEntity> retValue = new List<clAcadEntity>();
            foreach (File3dmObject rhinoObj in rhinoFile.Objects)
            {
                clAcadEntity entity;
                // Skips objects that belong to a block definition and keeps only those whose
                // geometry is exactly InstanceReferenceGeometry.
                if ( (rhinoObj.Attributes.IsInstanceDefinitionObject == false)
                    && (rhinoObj.Geometry.GetType().Equals(typeof(InstanceReferenceGeometry)))
                    && (rhinoObj.Geometry.ObjectType == ObjectType.InstanceReference) )
                {
                    entity = new clAcadEntity();

                    InstanceReferenceGeometry instgeo = (InstanceReferenceGeometry)rhinoObj.Geometry;
                    Guid instancegeoid = instgeo.ParentIdefId;

                    // Finds the referenced definition by comparing GUID strings without regard to
                    // case. The result is used only when the object's name is empty.
                    var rhinoObjectCollection = rhinoFile.AllInstanceDefinitions.Where(instc => string.Compare(instc.Id.ToString(), instancegeoid.ToString(), StringComparison.OrdinalIgnoreCase).Equals(default(int)));
                    var instance = rhinoObjectCollection.FirstOrDefault();
                    if (!string.IsNullOrEmpty(rhinoObj.Name))
                    {
                        entity.Name = rhinoObj.Name;
                    }
                    else
                    {
                        entity.Name = instance.Name;
                    }
                    retValue.Add(entity);
                }
            }
            return retValue;
        }
    }
}
