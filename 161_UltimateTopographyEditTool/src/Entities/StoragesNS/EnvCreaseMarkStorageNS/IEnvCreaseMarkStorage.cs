/*
 * Mark attaches an EnvCrease to an element, IsMarked tests for it, and GetCrease returns an
 * EnvCrease for an element.
 */
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS
{
    internal interface IEnvCreaseMarkStorage
    {
        void Mark(Element element, EnvCrease envCrease);
        Boolean IsMarked(Element element);
        EnvCrease GetCrease(Element element);
    }
}
