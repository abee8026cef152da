/*
 * Raises the Z of main points to the highest Z among the matching additional-link points that are
 * marked as on earth, and keeps X and Y. MainPoints and every list in AdditionalLinksPoints are
 * read in parallel by index. The collector is filled first, and UpdateMaxZForPoints is called
 * after that.
 */
using FenriTro.Refactoring.Earth;

namespace FenriTro.Refactoring.Links
{
    using System.Collections.Generic;
    using System.Linq;

    public class EarthPointCollector
    {
        /// <summary>
        /// With the second constructor this is the caller's own list, so Z updates made here also
        /// show through that list.
        /// </summary>
        public List<EarthPoint> MainPoints;
        /// <summary>
        /// Holds one point list per link. It stays null when the constructor gets a count of zero
        /// or less, and UpdateMaxZForPoints then does nothing.
        /// </summary>
        public List<List<EarthPoint>> AdditionalLinksPoints;
        public EarthPointCollector(int listLinksCount)
        {
            MainPoints = new List<EarthPoint>();
            if (listLinksCount > 0)
            {
                AdditionalLinksPoints = new List<List<EarthPoint>>(listLinksCount);
                for (int i = 0; i < listLinksCount; i++)
                {
                    AdditionalLinksPoints.Add(new List<EarthPoint>());
                }
            }
        }
        public EarthPointCollector(List<EarthPoint> currentMainPoints, int listLinksCount)
        {
            MainPoints = currentMainPoints;
            if (listLinksCount > 0)
            {
                AdditionalLinksPoints = new List<List<EarthPoint>>(listLinksCount);
                for (int i = 0; i < listLinksCount; i++)
                {
                    AdditionalLinksPoints.Add(new List<EarthPoint>());
                }
            }
        }
   
        public void UpdateMaxZForPoints()
        {
            if (AdditionalLinksPoints != null)
            {
                // Only main points are walked, and the link lists are indexed by the same i, so
                // each link list needs at least MainPoints.Count entries.
                for (int i = 0; i < MainPoints.Count; i++)
                {
                    // Collects the i-th point of every link and keeps those marked as on earth. If
                    // none are on earth, the main point is left untouched.
                    List<EarthPoint> pointOnEarth = AdditionalLinksPoints
                        .Select(x=> x[i])
                        .Where(x => x.OnEarth)
                        .ToList();
                    if (pointOnEarth.Any())
                    {
                        EarthPoint pointWithMaxZ = pointOnEarth.OrderByDescending(point => point.Point.Z).FirstOrDefault();
                        if (pointWithMaxZ != null)
                        {
                            // Example: a main point on earth at Z 7, with link points at Z 5 and
                            // 3, keeps Z 7. A main point not on earth at Z 2 gets Z 5 and becomes
                            // on earth.
                            if (MainPoints[i].OnEarth)
                            {
                                if (pointWithMaxZ.Point.Z > MainPoints[i].Point.Z)
                                {
                                    MainPoints[i].Point = new Autodesk.Revit.DB.XYZ(MainPoints[i].Point.X,
                                        MainPoints[i].Point.Y, pointWithMaxZ.Point.Z);
                                }
                            }
                            else
                            {
                                MainPoints[i].Point = new Autodesk.Revit.DB.XYZ(MainPoints[i].Point.X,
                                    MainPoints[i].Point.Y, pointWithMaxZ.Point.Z);
                                MainPoints[i].OnEarth = true;
                            }
                        }
                    }  
                }
            }
        }
    }
}
