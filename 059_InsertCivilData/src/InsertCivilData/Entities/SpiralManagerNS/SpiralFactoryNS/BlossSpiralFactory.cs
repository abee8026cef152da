/*
 * Generates a Bloss transition spiral as 1001 points in a local plane. The curve starts at the
 * origin heading along X with zero curvature and reaches curvature 1/R at the full length. Radius
 * and length come from the base class readers, and if either is missing an empty list comes back.
 * X and Y at each arc length are the integrals of cos and sin of the tangent angle. Each is
 * expanded as a double power series and summed until a term falls below 1e-10.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using InsertCivilData.IoC;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using Autodesk.Revit.DB;

// ReSharper disable All

namespace InsertCivilData.Entities.SpiralManagerNS.SpiralFactoryNS
{
    internal class BlossSpiralFactory : SpiralFactory
    {
        public BlossSpiralFactory(XmlNode xmlNode)
        {
            _node = xmlNode;
            _extractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
            _coordinateTransformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
        }

        protected override IList<XYZ> GetIniPoints()
        {
            var points = new List<XYZ>();
            var radius = GetRadius();
            if (radius == null)
                return points;
            var maxLength = GetLength();
            if (maxLength == null)
                return points;
            // With these constants 3·a1³ = R·L² and 4·a2⁴ = 2·R·L³, so the tangent angle is θ(s) =
            // s³/(R·L²) − s⁴/(2·R·L³). For R = 100 and L = 50 the two denominators are 250000 and
            // 25000000, and θ(50) = 0.5 − 0.25 = 0.25, which equals L/(2R).
            var a1 = Math.Pow(radius.Value * Math.Pow(maxLength.Value, 2) / 3, 1 / 3.0);
            var a2 = Math.Pow(radius.Value * Math.Pow(maxLength.Value, 3) / 2, 1 / 4.0);

            const int n = 1000;
            
            for (var i = 0; i < n + 1; i++)
            {
                // The last sample uses maxLength exactly, so rounding in i·L/n cannot leave the
                // end short.
                var s = i == n ? maxLength.Value : i * maxLength.Value / n;
                var x = CalculateX(s, a1, a2);
                var y = CalculateY(s, a1, a2);
                var pnt = new XYZ(x, y, 0);
                points.Add(pnt);
            }
            
            return points;
        }

        /// <summary>
        /// Sums the integral of sin θ from 0 to s, one outer term per odd power of θ. The term that
        /// falls below 1e-10 is still added before the loop stops, and the loop has no cap other
        /// than that small term.
        /// </summary>
        private double CalculateY(double s, double a1, double a2)
        {
            var result = 0.0;
            var i = 0;
            while (true)
            {
                var addPart = CalculateYBlossAddPart(i, s, a1, a2);
                i++;
                if (Math.Abs(addPart) < 1E-10)
                {
                    result += addPart;
                    break;
                }
                result += addPart;
            }
            return result;
        }

        /// <summary>
        /// Outer term i is (−1)^i/(2i+1)! times the integral of θ^(2i+1).
        /// </summary>
        private double CalculateYBlossAddPart(int i, double s, double a1, double a2)
        {
            var beforePart = Math.Pow(-1, i) / GetFactorial(2 * i + 1);
            var addPart = beforePart * CalculateYBlossSecondAddPart(i, s, a1, a2);
            return addPart;
        }

        /// <summary>
        /// Expands θ^(2i+1) with the binomial theorem over j, taking (−1)^j from the negative s⁴
        /// term. Each piece s^(6i+3+j) integrates to s^(6i+j+4)/(6i+j+4).
        /// </summary>
        private double CalculateYBlossSecondAddPart(int i, double s, double a1, double a2)
        {
            var resultSecondPart = 0.0;
            for (var j = 0; j <= 2 * i + 1; j++)
            {
                double resultAddPart;
                var result5Part = Math.Pow(-1, j) / (6 * i + j + 4);
                var result6Part = GetFactorial(2 * i + 1) / (GetFactorial(j) * GetFactorial(2 * i + 1 - j));
                var result7Part = Math.Pow(s, (6D * i) + j + 4) / (Math.Pow(3 * Math.Pow(a1, 3), ((2 * i) + 1 - j)) * Math.Pow(4 * Math.Pow(a2, 4), j));
                resultAddPart = result5Part * result6Part * result7Part;
                resultSecondPart += resultAddPart;
            }

            return resultSecondPart;
        }

        /// <summary>
        /// Follows the same scheme for cos θ: outer term i is (−1)^i/(2i)! times the integral of
        /// θ^(2i), and the i = 0 term is just s.
        /// </summary>
        private double CalculateX(double s, double a1, double a2)
        {
            var result = 0.0;
            var i = 0;
            while (true)
            {
                var addPart = CalculateXBlossAddPart(i, s, a1, a2);
                i++;
                if (Math.Abs(addPart) < 1E-10)
                {
                    result += addPart;
                    break;
                }
                result += addPart;
            }
            return result;
        }

        private double CalculateXBlossAddPart(int i, double s, double a1, double a2)
        {
            var beforePart = Math.Pow(-1, i) / GetFactorial(2 * i);
            var addPart = beforePart * CalculateXBlossSecondAddPart(i, s, a1, a2);
            return addPart;
        }

        /// <summary>
        /// Binomial expansion of θ^(2i), where piece j integrates s^(6i+j) to s^(6i+j+1)/(6i+j+1).
        /// </summary>
        private double CalculateXBlossSecondAddPart(int i, double s, double a1, double a2)
        {
            var resultSecondPart = 0.0;
            for (var j = 0; j <= 2 * i; j++)
            {
                double resultAddPart;
                var result1Part = Math.Pow(-1, j) / (6 * i + j + 1);
                var result2Part = GetFactorial(2 * i) / (GetFactorial(j) * GetFactorial(2 * i - j));
                var result3Part = Math.Pow(s, (6D * i) + j + 1) / (Math.Pow(3 * Math.Pow(a1, 3), (2 * i - j)) * Math.Pow(4 * Math.Pow(a2, 4), j));
                resultAddPart = result1Part * result2Part * result3Part;
                resultSecondPart += resultAddPart;
            }

            return resultSecondPart;
        }
    }
}
