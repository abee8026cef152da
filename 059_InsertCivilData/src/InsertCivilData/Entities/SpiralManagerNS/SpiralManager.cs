/*
 * Picks a spiral factory from the node's code attribute and returns that factory's curve, or null
 * when the node is null, has no code or has a code with no matching factory.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS;
using InsertCivilData.IoC;
using System.Xml;

namespace InsertCivilData.Entities.SpiralManagerNS
{
    internal class SpiralManager : ISpiralManager
    {
        public SpiralManager()
        {

        }

        public Curve GetCurve(XmlNode xmlNode)
        {
            var factory = GetSpiralFactory(xmlNode);
            var isValueNull = factory == null;
            if (isValueNull)
            {
                return null;
            }

            var curve = factory.GetCurve();
            return curve;
        }

        private SpiralFactory GetSpiralFactory(XmlNode xmlNode)
        {
            // A null node, missing attributes or a missing code all become an empty string, which
            // then falls to the null branch.
            var spiralCodeInt = xmlNode is null ?
                string.Empty :
                xmlNode.Attributes?.GetNamedItem(Constants.AttributeKodName)?.Value ?? string.Empty;

            // Each call builds a new factory bound to this node; the code must match one of the
            // three constants exactly.
            SpiralFactory factory = spiralCodeInt switch
            {
                Constants.ClothoidCode => new ClothoidSpiralFactory(xmlNode),
                Constants.BlossCode => new BlossSpiralFactory(xmlNode),
                Constants.CubParabCode => new CubicParabolaSpiralFactory(xmlNode),
                _ => null
            };

            return factory;
        }
    }
}
