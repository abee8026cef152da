/*
 * Builds a chain of wall references from one seed reference, adding a wall each time pairing it
 * with a collected reference succeeds. The constructor takes walls out of the caller's list as it
 * goes, and GetRefByWall then reads a wall's reference from the finished chain.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace prjUE
{
    public class LParaWR
    {
        public List<clWlallReference> lstWR;
        private Document doc;

        /*Class constructor LParaWR(Document doc1, clWlallReference WR, List<Autodesk.Revit.DB.Wall> lstWall)*/
        #region Constructor
        public LParaWR(Document doc1, clWlallReference WR, List<Autodesk.Revit.DB.Wall> lstWall)
        {
            lstWR = new List<clWlallReference>();
            doc = doc1;
            lstWR.Add(WR);
            // First throws if the seed's wall is not in lstWall; removing it stops the seed from
            // being paired with its own wall.
            Autodesk.Revit.DB.Wall w1 = lstWall.Where(f => f.Id == WR.WCurrent.Id).First();
            lstWall.Remove(w1);
            for (int i = 0; i <= lstWR.Count - 1; i++)
            {
                for (int j = lstWall.Count - 1; j >= 0; j += -1)
                {
                    clWlallReference WR1 = new clWlallReference(doc, lstWR[i], lstWall[j]);
                    if (WR1.GetReference())
                    {
                        lstWR.Add(WR1);
                        lstWall.RemoveAt(j);
                        // Setting i to -1 makes the loop restart at 0, so every collected
                        // reference is tried again against the smaller wall list; the loop ends
                        // only after a full pass with no match.
                        i = -1;
                        break;
                    }
                }
            }

        }

        #endregion
        #region Function

        /// <summary>
        /// Get exterior reference to wall
        /// </summary>
        /// <param name="W"></param>
        /// <returns></returns>
        public Reference GetRefByWall(Autodesk.Revit.DB.Wall W)
        {
            // Throws if the wall never joined the chain; if several entries share a wall, the one
            // added first is returned.
            return lstWR.Where(f => f.WCurrent.Id == W.Id).Select(f => f.RCurrent).First();
        }
        #endregion
    }
}
