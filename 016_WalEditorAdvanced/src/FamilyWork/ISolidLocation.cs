/*
 * Treats the top and bottom sides of a wall's solid sets alike. IsTop names the side, and
 * InstanceId is the storage field key under which that side's instance ids are read. The methods
 * take (wall, solidTop, solidBot) tuples to return a list, to test for solids, or to give one
 * tuple's solids.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;



namespace WalEditorAdvanced.FamilyWork

{

    public interface ISolidLocation

    {

        string Name { get; }

        bool IsTop { get; }

        string InstanceId { get; }

        List<(

            Wall wall,

            List<Solid> solidTop

            , List<Solid> solidBot

            )> GetList(List<(

            Wall wall,

            List<Solid> solidTop

            , List<Solid> solidBot

            )> lst);



        bool HasSolids(List<(

            Wall wall,

            List<Solid> solidTop,

            List<Solid> solidBot

            )> lst);



        List<Solid> GetSolids(

            (

            Wall wall,

            List<Solid> solidTop,

            List<Solid> solidBot

            ) wallset);

    }

}
