/*
 * Sorts wall analytical models into sections (walls lying inside other walls, isolated walls,
 * closed loops and open chains) by matching curve endpoints, then reverses walls in loops and
 * chains so each runs end to start. GetWallLists drives this through the shared isDone flag on
 * each model: every stage marks the walls it claims, and later contact and neighbour searches skip
 * marked walls, so stage order decides where a wall lands. GetListLoops finds loops by building an
 * endpoint adjacency and walking it recursively with GetLoopCurvs. GetAboveUnderGround reuses it
 * on profile curves split against an earth line, sorting the loops into those above and below it
 * by casting rays.
 */
using Autodesk.Revit.DB;
using Microsoft.VisualBasic;
using prjUE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
namespace prjUE{
    /// <summary>
    /// Wall sections come back as lists of clSection whose id is an index into the WAMp list passed
    /// in, so those ids stay meaningful only while that list keeps the order it had during the
    /// call.
    /// </summary>
    internal static class mRecurs{
        /// <summary>
        /// Returns true as soon as any curve indexed by lst lies within another curve indexed by
        /// the same list. Every ordered pair is tested, so containment is checked in both
        /// directions. An empty or one-element list returns false because the i == j skip leaves no
        /// pair.
        /// </summary>
        public static bool isCurveINAnotherCurveInList(List<int> lst, List<Curve> crvs)
        {
            for (int i = 0; i <= lst.Count - 1; i++)
            {
                for (int j = 0; j <= lst.Count - 1; j++)
                {
                    if (i == j)        
                        continue;
                    var crv1Num = lst[i];
                    var crv2Num = lst[j];
                    iCurve b = crvs[crv1Num].NiC(); 
                    if (b.IsCurveInAnotherCurve(crvs[crv2Num].NiC()))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Removes from LoI, in place, every index list that holds a curve lying inside another of
        /// its own curves. Walking from the last index down keeps RemoveAt from shifting entries
        /// that are still to be visited.
        /// </summary>
        public static void Terminator(ref List<List<int>> LoI, List<Curve> crvs)
        {
            for (int i = LoI.Count - 1; i >= 0; i--)
                 if (isCurveINAnotherCurveInList(LoI[i],crvs))
                    LoI.RemoveAt(i);
         }
        /// <summary>
        /// Returns every wall index of WAMp grouped into sections. The stages run in a fixed order:
        /// walls inside another wall or stacked members, walls with no endpoint contact, closed
        /// loops, and then chains walked from their ends and junctions. A final pass turns any
        /// index still unlisted into a one-wall section. WAMp models are reversed and their isDone
        /// flags set along the way. When Zamk is non-null on entry, it is replaced by the loop
        /// sections. Epsilon is the endpoint tolerance.
        /// </summary>
        public static List<List<clSection>> GetWallLists(Document doc, ref List<clWallAnaliticModel> WAMp, [Optional] [DefaultParameterValue(null)] ref List<List<clSection>> Zamk, double Epsilon=2)
        {
            // b holds walls inside other walls or stacked members, c walls with no contacts, h
            // chains, and Yamk closed loops. They are joined at the end in the order h, c, Yamk,
            // b.
            List<List<clSection>> b = new List<List<clSection>>();
            List<List<clSection>> c = new List<List<clSection>>();
            List<List<clSection>> h = new List<List<clSection>>();
            List<Curve> lstCrv;
            List<List<int>> GetLoopCurvs;
            List<List<clSection>> Yamk = new List<List<clSection>>();
            for (int i = 0; i <= WAMp.Count - 1; i++)
            {
                Wall wall = (Wall)doc.GetElement(WAMp[i].WallId);
                // The non-short-circuit | runs IsWallINWall even for stacked members. Marking
                // these walls done removes them from every later contact test, since
                // isContactWampUPGRD skips done walls.
                if (IsWallINWall(i, WAMp)|wall.IsStackedWallMember)
                {
                    List<clSection> lst = new List<clSection>();
                    clSection res = new clSection();
                    res.id = i;
                    res.isBuilding = true;
                    lst.Add(res);
                    b.Add(lst);
                    WAMp[i].isDone = true;
                }
            }
            for (int i = 0; i <= WAMp.Count - 1; i++)
            {
                if (WAMp[i].isDone)
                    continue;

                // tmpLst is the same list object as WAMp, not a copy, so the contact test sees the
                // flags set earlier in this loop.
                var tmpLst = WAMp;
                var tmpint2 = 0;
                var tmpbol = false;  

                // A wall counts as isolated when none of its endpoints meets an endpoint of a wall
                // that is not yet done, ignoring pairs where one curve lies within the other.
                // Because flags change as the loop runs, a wall whose only contacts were claimed
                // in the first pass also lands here.
                if (!isContactWampUPGRD(i, tmpLst,ref tmpint2,ref tmpbol,Epsilon))
                {
                    List<clSection> lst = new List<clSection>();
                    clSection res = new clSection();
                    res.id = i;
                    res.isBuilding = true;
                    lst.Add(res);
                    c.Add(lst);
                    WAMp[i].isDone = true;
                }
            }
            // Curves of every wall are collected, done or not, so loop indices line up with WAMp
            // indices.
            lstCrv = new List<Curve>();
            for (int i = 0; i <= WAMp.Count - 1; i++)
                lstCrv.Add(WAMp[i].CrvZ0);
            GetLoopCurvs = mRecurs.GetListLoops(lstCrv);
            mRecurs.Terminator(ref GetLoopCurvs,lstCrv);
            for (int i = 0; i <= GetLoopCurvs.Count - 1; i++)
            {
                List<clSection> lst = new List<clSection>();
                for (int j = 0; j <= GetLoopCurvs[i].Count - 1; j++)
                {
                    int id = GetLoopCurvs[i][j];
                    clSection res = new clSection();
                    res.id = id;
                    // isBuilding records whether the wall was still free before this loop claimed
                    // it. The done flag is set for every member either way.
                    res.isBuilding = !WAMp[id].isDone;
                    WAMp[id].isDone = true;
                    lst.Add(res);
                }
                // A loop is kept only if all its walls were free. Otherwise only the walls this
                // loop just claimed are released for the chain pass, and walls done earlier stay
                // done. Example: loop [3,5,7] with wall 5 already in an earlier loop gives
                // isBuilding true, false, true, so the loop is dropped and walls 3 and 7 are set
                // back to not done.
                if (lst.Where(f => !f.isBuilding).Count() == 0)
                    Yamk.Add(lst);
                else
                {
                    var lstisb = lst.Where(f => f.isBuilding).ToList();
                    for (int i1 = 0; i1 <= lstisb.Count - 1; i1++)
                        WAMp[lstisb[i1].id].isDone = false;
                }
            }
            // Orients each kept loop so consecutive walls meet end to start. SetDirection does not
            // compare the closing pair from the last wall back to the first.
            SetDirection(ref WAMp, Yamk, Epsilon);
            // Zamk is replaced only when the caller passed a list. The recursive call below passes
            // null, so it receives nothing.
            if (!Information.IsNothing(Zamk))
                Zamk = Yamk;
            List<clSection> tmplst;
        
            for (int i = 0; i <= WAMp.Count - 1; i++)
            {
                if (WAMp[i].isDone)
                    continue;
                int tmpCountPoints = 0;
                bool IgnoredThis2TouchWall = false;
                // tmpCountPoints counts every endpoint coincidence with other free walls.
                // IgnoredThis2TouchWall becomes true only when both the start and the end touch a
                // free wall. Both are read against flags that chains built earlier in this loop
                // have already set.
                if (isContactWampUPGRD(i, WAMp, ref tmpCountPoints, ref IgnoredThis2TouchWall,Epsilon))
                {
                    // A wall touched once at each end sits inside a chain, so it is skipped here
                    // and picked up when a walk from a chain end reaches it. Example: walls A, B,
                    // C in a row give B a count of 2 with both ends touched, while A and C each
                    // count 1 and start walks.
                    if (IgnoredThis2TouchWall & tmpCountPoints == 2)
                        continue;
                    // One contact marks a chain end. GetQUEUE walks from here and marks every wall
                    // it adds.
                    if (tmpCountPoints == 1)
                        if (!WAMp[i].isDone)
                        {
                            tmplst = new List<clSection>();
                            tmplst = GetQUEUE(i, WAMp,Epsilon);
                            h.Add(tmplst);
                        }
                    // Two or more contacts that are not the one-per-end case mean a junction. The
                    // walls meeting this wall's start, and separately its end, are gathered when
                    // more than one free wall meets there. Those branch walls are then taken out
                    // of the list so the chain walk cannot run into them.
                    if (tmpCountPoints >= 2)
                        if (!WAMp[i].isDone)
                        {
                            clWallAnaliticModel curWamp = WAMp[i];
                            List<clWallAnaliticModel> tmpIntersectMoreWamp1 = new List<clWallAnaliticModel>();
                            List<clWallAnaliticModel> tmpIntersectMoreWamp2 = new List<clWallAnaliticModel>();
                            List<clWallAnaliticModel> tmpIntersectMoreWamp = new List<clWallAnaliticModel>();
                            if (IsIntersectMore2TimesInPoint(curWamp, WAMp, true, ref tmpIntersectMoreWamp1))
                                tmpIntersectMoreWamp.AddRange(tmpIntersectMoreWamp1);
                            if (IsIntersectMore2TimesInPoint(curWamp, WAMp, false, ref tmpIntersectMoreWamp2))
                                tmpIntersectMoreWamp.AddRange(tmpIntersectMoreWamp2);
                            // Except keeps the remaining models in WAMp order and uses
                            // clWallAnaliticModel's default equality. The elements are the same
                            // objects as in WAMp, so flags set by GetQUEUE on tmpWamp show up in
                            // WAMp.
                            List<clWallAnaliticModel> tmpWamp = WAMp.Except(tmpIntersectMoreWamp).ToList();    
                            if (tmpWamp.Any())
                            {
                                List<clSection> tmpResQueue = new List<clSection>();
                                // tmpidx is an index into tmpWamp. The ids from the queue are
                                // mapped back to WAMp by
                                // matching endpoints at precision 10 and IsCyclic.
                                int tmpidx = tmpWamp.FindIndex(t =>
                                    mFunction.XYCompare(t.CrvZ0.GetEndPoint(0), curWamp.CrvZ0.GetEndPoint(0), 10) & mFunction.XYCompare(t.CrvZ0.GetEndPoint(1), curWamp.CrvZ0.GetEndPoint(1), 10));
                                if (tmpWamp[tmpidx].isDone)
                                    continue;
                                // The walk runs over tmpWamp, so the returned ids index tmpWamp
                                // until the loop below rewrites them.
                                tmpResQueue = GetQUEUE(tmpidx, tmpWamp,Epsilon);
                                foreach (clSection allResQueueItem in tmpResQueue)
                                {
                                    // FindIndex returns the first match, so two walls with
                                    // identical endpoints and the same IsCyclic value both map to
                                    // the lower WAMp index.
                                    allResQueueItem.id = WAMp.FindIndex(t =>
                                        mFunction.XYCompare(t.CrvZ0.GetEndPoint(0), tmpWamp[allResQueueItem.id].CrvZ0.GetEndPoint(0), 10) & mFunction.XYCompare(t.CrvZ0.GetEndPoint(1), tmpWamp[allResQueueItem.id].CrvZ0.GetEndPoint(1), 10) & t.CrvZ0.IsCyclic == tmpWamp[allResQueueItem.id].CrvZ0.IsCyclic);
                                }
                                h.Add(tmpResQueue);
                                if (tmpIntersectMoreWamp.Any())
                                {
                                    List<List<clSection>> tmpZamk = null;
                                    // The branch walls are sorted by a recursive call on just
                                    // those walls, with tolerance 2.0 and no Zamk. It runs every
                                    // stage again on them, sets their isDone flags through the
                                    // shared objects, and returns ids that index
                                    // tmpIntersectMoreWamp.
                                    List<List<clSection>> tmpResLists = GetWallLists(doc, ref tmpIntersectMoreWamp, ref tmpZamk, 2.0);
                                    foreach (List<clSection> allResQueue2 in tmpResLists)
                                    {
                                        foreach (clSection item in allResQueue2)
                                        {
                                            // Same remapping as for the chain above, from
                                            // tmpIntersectMoreWamp indices back to WAMp indices.
                                            item.id = WAMp.FindIndex(t =>
                                                mFunction.XYCompare(t.CrvZ0.GetEndPoint(0), tmpIntersectMoreWamp[item.id].CrvZ0.GetEndPoint(0), 10) & mFunction.XYCompare(t.CrvZ0.GetEndPoint(1), tmpIntersectMoreWamp[item.id].CrvZ0.GetEndPoint(1), 10) & t.CrvZ0.IsCyclic == tmpIntersectMoreWamp[item.id].CrvZ0.IsCyclic);
                                        }
                                    }
                                    // AddTwoList appends into h itself and returns it.
                                    h = mRecurs.AddTwoList(h, tmpResLists);
                                }
                            }
                        }
                }
            }
            // Chains, including those built at junctions, are oriented here. Isolated and
            // inside-wall sections hold one wall each, so they need no orientation.
            SetDirection(ref WAMp, h, Epsilon);
            // ret is the same list object as h, since AddTwoList returns its first argument after
            // appending to it.
            List<List<clSection>> ret = mRecurs.AddTwoList(h, c);
            ret = mRecurs.AddTwoList(ret, Yamk);
            ret = mRecurs.AddTwoList(ret, b);
            // Any wall index not yet in a section becomes a one-wall section, so every index of
            // WAMp appears in the result. For each index, the check scans all sections.
            for (int i = 0; i <= WAMp.Count - 1; i++)
            {
                if (ret.SelectMany(f => f).Any(f => f.id == i))
                    continue;
                List<clSection> lst = new List<clSection>();
                clSection res = new clSection();
                res.id = i;
                res.isBuilding = true;
                WAMp[i].isDone = true;
                lst.Add(res);
                ret.Add(lst);
            }
            return ret;
        }
        /// <summary>
        /// Counts endpoint coincidences between wall idx and every other wall, done or not, over
        /// the four start/end pairings with tolerance argument 2. CountPoints is added to, not
        /// reset, so the caller sets its start value. IgnoredThis2TouchWall is only ever set to
        /// true, when the start and the end each meet a wall that is not done. Returns true if any
        /// pairing matched. Example: a wall whose start meets one wall's end and whose end meets
        /// another's start adds 2 and sets the flag.
        /// </summary>
        public static bool isContactWamp(int idx, List<clWallAnaliticModel> WAMp, [Optional] [DefaultParameterValue(0)] ref int CountPoints, [Optional] [DefaultParameterValue(false)] ref bool IgnoredThis2TouchWall)
        {
            double Epsilon = 2;
            bool lgcIsLeftPointInWamp = false;
            bool lgcIsRightPointInWamp = false;
            bool lgcGiveResult = false;
            
            for (int i = 0; i <= WAMp.Count - 1; i++)
            {
                if (i == idx)
                    continue;
                if (mFunction.XYZCompare(WAMp[idx].CrvZ0.GetEndPoint(0), WAMp[i].CrvZ0.GetEndPoint(0), (int)Math.Round(Epsilon)))
                {
                    CountPoints += 1;
                    lgcGiveResult = true;
                    if (!WAMp[i].isDone)
                        lgcIsLeftPointInWamp = true;
                }
                if (mFunction.XYZCompare(WAMp[idx].CrvZ0.GetEndPoint(1), WAMp[i].CrvZ0.GetEndPoint(1), (int)Math.Round(Epsilon)))
                {
                    CountPoints += 1;
                    lgcGiveResult = true;
                    if (!WAMp[i].isDone)
                        lgcIsRightPointInWamp = true;
                }
                if (mFunction.XYZCompare(WAMp[idx].CrvZ0.GetEndPoint(0), WAMp[i].CrvZ0.GetEndPoint(1), (int)Math.Round(Epsilon)))   
                {
                    CountPoints += 1;
                    lgcGiveResult = true;
                    if (!WAMp[i].isDone)
                        lgcIsLeftPointInWamp = true;
                }
                if (mFunction.XYZCompare(WAMp[idx].CrvZ0.GetEndPoint(1), WAMp[i].CrvZ0.GetEndPoint(0), (int)Math.Round(Epsilon)))  
                {
                    CountPoints += 1;
                    lgcGiveResult = true;
                    if (!WAMp[i].isDone)
                        lgcIsRightPointInWamp = true;
                }
            }
            if (lgcIsLeftPointInWamp & lgcIsRightPointInWamp)
                IgnoredThis2TouchWall = true;
            return lgcGiveResult;
         }
        /// <summary>
        /// Returns true when some other wall is collinear with wall idx (eps 0.1), the shorter
        /// curve's start lies within 0.45 of the larger wall width from the longer curve, and the
        /// shorter curve, slid onto the longer one, lies inside it. Example: widths 0.3 and 0.5
        /// give a limit of 0.225, so a parallel curve offset by 0.2 still counts. The first such
        /// wall ends the search.
        /// </summary>
        public static bool IsWallINWall(int idx, List<clWallAnaliticModel> WAMp)
        {
            for (int i = 0; i <= WAMp.Count - 1; i++)
            {
               if (i == idx)
                    continue;
                iCurve i1 = new iCurve(WAMp[idx].CrvZ0);
                iCurve i2 = new iCurve(WAMp[i].CrvZ0);
                if (!Convert.ToBoolean(i1.IsCollinear(i2, eps: 0.1)))
                    continue;
                double min1500MM= Math.Max(WAMp[idx].GetWallWidth(), WAMp[i].GetWallWidth()) * 0.45;
                iCurve SmallCurve = i1.Length() < i2.Length() ? i1 : i2;
                iCurve BigCurve = i1.Length() < i2.Length() ? i2 : i1;
                var dis = BigCurve.Distance(SmallCurve.StartPoint());
                if (dis > min1500MM)
                    continue;
                // The shorter curve is moved by the vector from its start to that start's
                // projection on the longer curve, which removes the sideways offset before the
                // containment test.
                var proj=  BigCurve.C.Project(SmallCurve.StartPoint()).XYZPoint;
                var vec=proj- SmallCurve.StartPoint();
                var tr=new Transform(Transform.CreateTranslation(vec));
                SmallCurve = SmallCurve.C.CreateTransformed(tr).NiC();  
                if (BigCurve.IsCurveInAnotherCurve(SmallCurve))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Counts endpoint contacts of wall idx like isContactWamp, but skips walls already done
        /// and pairs where either curve lies within the other, and compares with the caller's
        /// Epsilon. Since done walls are skipped, every start contact sets the left flag and every
        /// end contact sets the right flag. Example: a wall whose start meets two free walls gets a
        /// count of 2 with only the left flag set, so GetWallLists treats it as a junction rather
        /// than a chain interior.
        /// </summary>
        public static bool isContactWampUPGRD(int idx, List<clWallAnaliticModel> WAMp, [Optional] [DefaultParameterValue(0)] ref int CountPoints, [Optional] [DefaultParameterValue(false)] ref bool IgnoredThis2TouchWall, double Epsilon=2)
        {
            bool lgcIsLeftPointInWamp = false;
            bool lgcIsRightPointInWamp = false;
            bool lgcGiveResult = false;
            for (int i = 0; i <= WAMp.Count - 1; i++)
            {
                if (i == idx)
                    continue;
                if (WAMp[i].isDone)
                    continue;
                iCurve i1 = new iCurve(WAMp[idx].CrvZ0);
                iCurve i2 = new iCurve(WAMp[i].CrvZ0);
                if (i1.IsCurveInAnotherCurve(i2)|i2.IsCurveInAnotherCurve(i1))
                    continue;
                if (WAMp[idx].CrvZ0.GetEndPoint(0).NiX().XYZCompare(WAMp[i].CrvZ0.GetEndPoint(0), Epsilon))
                {
                    CountPoints += 1;
                    lgcGiveResult = true;
                    if (!WAMp[i].isDone)
                        lgcIsLeftPointInWamp = true;
                }
                if (WAMp[idx].CrvZ0.GetEndPoint(1).NiX().XYZCompare(WAMp[i].CrvZ0.GetEndPoint(1), Epsilon))
                {
                    CountPoints += 1;
                    lgcGiveResult = true;
                    if (!WAMp[i].isDone)
                        lgcIsRightPointInWamp = true;
                }
                if (WAMp[idx].CrvZ0.GetEndPoint(0).NiX().XYZCompare(WAMp[i].CrvZ0.GetEndPoint(1), Epsilon))   
                {
                    CountPoints += 1;
                    lgcGiveResult = true;
                    if (!WAMp[i].isDone)
                        lgcIsLeftPointInWamp = true;
                }
                if (WAMp[idx].CrvZ0.GetEndPoint(1).NiX().XYZCompare(WAMp[i].CrvZ0.GetEndPoint(0), Epsilon))  
                {
                    CountPoints += 1;
                    lgcGiveResult = true;
                    if (!WAMp[i].isDone)
                        lgcIsRightPointInWamp = true;
                }
            }
            if (lgcIsLeftPointInWamp & lgcIsRightPointInWamp)
                IgnoredThis2TouchWall = true;
            return lgcGiveResult;
         }
        /// <summary>
        /// Builds a chain starting at idx. It marks idx done, then repeatedly takes the first free
        /// wall sharing any endpoint with the current one, marks it, and moves to it, until none is
        /// found. Every step marks a wall done and only free walls are found, so each wall appears
        /// once and the walk ends after at most WAMp.Count walls. At a branch, the lowest index is
        /// taken.
        /// </summary>
        public static List<clSection> GetQUEUE(int idx, List<clWallAnaliticModel> WAMp, double Epsilon)
        {
            List<clSection> ret = new List<clSection>();
            clSection s0 = new clSection();
            s0.id = idx;
            s0.isBuilding = true;
            WAMp[idx].isDone = true;
            ret.Add(s0);
            int i0;
            while (true)
            {
                if (idx == -1)
                    break;
                i0 = GetNeighborUPGRD(idx, WAMp, Epsilon);
                if (i0 == -1)
                    return ret;
                else
                {
                    clSection si0 = new clSection();
                    si0.id = i0;
                    si0.isBuilding = true;
                    WAMp[i0].isDone = true;
                    ret.Add(si0);
                }
                idx = i0;
            }
            return ret;
        }
        /// <summary>
        /// Returns each closed loop of crvs as a list of curve indices. Every curve is used as the
        /// root of a depth-first search, so each loop is found once per member and direction. Those
        /// copies are removed, closed single curves are added as one-index loops, and the repeated
        /// closing index is dropped. Example: three lines forming a triangle come back as one list
        /// such as [0,1,2].
        /// </summary>
        public static List<List<int>> GetListLoops(List<Curve> crvs)
         {
            List<List<int>> Result = new List<List<int>>();
            List<List<int>> arrNumber = new List<List<int>>();
            arrNumber = mRecurs.GetNumberTouchingCurves(crvs);
            int i;
            int j;
            if (arrNumber.Count > 0)
            {
                var loopTo = crvs.Count - 1;
                for (i = 0; i <= loopTo; i++)
                {
                    List<int> aNumbers = new List<int>();
                    aNumbers.Add(i);
                    Result = mRecurs.GetLoopCurvs(crvs, i, arrNumber, ref aNumbers, ref Result);
                }
            }

            // Paths found by the search end with their first index. LICompare drops that first
            // entry and sorts the rest, so [0,1,2,0] and [1,2,0,1] both become [0,1,2] and the
            // later one is removed. j advances only when nothing is removed, because RemoveAt
            // shifts the next path into slot j.
            int l0 = Result.Count;
            i = 0;
            while (i <= l0)
            {
                j = i + 1;
                while (j < l0)
                {
                    if (mRecurs.LICompare(Result, i, j))
                    {
                        Result.RemoveAt(j);
                        l0 -= 1;
                    }
                    else
                    {
                        j += 1;
                    }
                }
                i += 1;
            }
            var loopTo1 = crvs.Count - 1;
            List<int> tmpResult1 = new List<int>();
            List<int> tmpResult2 = new List<int>();
            // Curves that are cyclic and whose tessellation starts and ends at the same point get
            // a loop of their own. GetNumberTouchingCurves gives them no neighbours, so the search
            // never reaches them.
            for (i = 0; i <= loopTo1; i++)
            {
                if (!crvs[i].IsCyclic)
                    continue;
                if (mRecurs.IsCircle(crvs[i])==false)
                    continue;
                tmpResult1 = new List<int>();
                tmpResult1.Add(i);
                Result.Add(tmpResult1);
            }
            var loopTo2 = Result.Count - 1;
            // Removes the closing repeat of the first index from each loop. One-index loops are
            // left alone.
            for (i = 0; i <= loopTo2; i++)
            {
                if (Result[i].Count <= 1)
                    continue;
                if (Result[i][0] == Result[i][Result[i].Count - 1])
                    Result[i].RemoveAt(Result[i].Count - 1);
            }
            return Result;
          }
        /// <summary>
        /// Returns true when no entry has isBuilding set. An empty list also returns true.
        /// </summary>
        public static bool AllIsBuildingFalse(List<clSection> ls)
        {
            for (int i = 0; i <= ls.Count - 1; i++)
                if (ls[i].isBuilding)
                    return false;
            return true;
        }
        /// <summary>
        /// Walks each section pair by pair and reverses walls so the current wall ends where the
        /// next one starts. Example: A from (0,0) to (5,0) and B from (5,5) to (5,0) give "ee", so
        /// B is reversed to run from (5,0) to (5,5). Pairs are handled in order, so a wall reversed
        /// as the next of one pair is the current of the following pair. A null result matches no
        /// case and changes nothing.
        /// </summary>
        public static void SetDirection(ref List<clWallAnaliticModel> WAMp, List<List<clSection>> ResQUEUE, double Epsilon)
        {           
            for (int i0 = 0; i0 <= ResQUEUE.Count - 1; i0++)
            {
                for (int i1 = 0; i1 <= ResQUEUE[i0].Count - 2; i1++)
                {
                    int i2 = ResQUEUE[i0][i1].id;
                    int i3 = ResQUEUE[i0][i1 + 1].id;
                    switch (mRecurs.TouchPlaceUPGRD(WAMp[i2], WAMp[i3], Epsilon))
                    {
                        case "es":
                            {
                                break;
                            }

                        case "ee":
                            {
                                WAMp[i3].Reverse();
                                break;
                            }

                        case "se":
                            {
                                WAMp[i2].Reverse();
                                WAMp[i3].Reverse();
                                break;
                            }

                        case "ss":
                            {
                                WAMp[i2].Reverse();
                                break;
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Returns which ends of the two walls meet: "es" for current end to next start, "ee" for
        /// both ends, "se" for current start to next end, "ss" for both starts. They are tested in
        /// that order with tolerance argument 2. The first match wins, and null is returned when
        /// none match.
        /// </summary>
        public static string TouchPlace(clWallAnaliticModel WampCurrent, clWallAnaliticModel WampNext)
        {
            string ret = default;
            double Epsilon = 2;
            if (mFunction.XYCompare(WampCurrent.EndPoint, WampNext.StartPoint,(int)Math.Round(Epsilon)))
                ret = "es";
            else
            {
                if (mFunction.XYCompare(WampCurrent.EndPoint, WampNext.EndPoint,(int)Math.Round(Epsilon)))
                    ret = "ee";
                else
                {
                    if (mFunction.XYCompare(WampCurrent.StartPoint, WampNext.EndPoint,(int)Math.Round(Epsilon)))
                        ret = "se";
                    else
                    {
                        if (mFunction.XYCompare(WampCurrent.StartPoint, WampNext.StartPoint,(int)Math.Round(Epsilon)))
                            ret = "ss";
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Same test and order as TouchPlace, but with the caller's Epsilon, through
        /// NiX().XYCompare.
        /// </summary>
        public static string TouchPlaceUPGRD(clWallAnaliticModel WampCurrent, clWallAnaliticModel WampNext, double Epsilon)
        {
            string ret = default;
            if (WampCurrent.EndPoint.NiX().XYCompare(WampNext.StartPoint, Epsilon))
                ret = "es";
            else
            {
                if (WampCurrent.EndPoint.NiX().XYCompare(WampNext.EndPoint, Epsilon))
                    ret = "ee";
                else
                {
                    if (WampCurrent.StartPoint.NiX().XYCompare(WampNext.EndPoint, Epsilon))
                        ret = "se";
                    else
                    {
                        if (WampCurrent.StartPoint.NiX().XYCompare(WampNext.StartPoint, Epsilon))
                            ret = "ss";
                    }
                }
            }

            return ret;
        }
        /// <summary>
        /// Collects walls with an endpoint matching curWamp's start (when isStartPoint is true) or
        /// its end. It then keeps those not done and not matching curWamp at both ends in either
        /// direction, which removes curWamp itself. reztempWamp gets that list whatever the result,
        /// and the result is true only for two or more walls. Example: a T junction where two free
        /// walls meet this wall's start returns true with both walls.
        /// </summary>
        public static bool IsIntersectMore2TimesInPoint(clWallAnaliticModel curWamp, List<clWallAnaliticModel> WAMp, bool isStartPoint, ref List<clWallAnaliticModel> reztempWamp)
        {
            var a = 2;
            List<clWallAnaliticModel> tempWamp = new List<clWallAnaliticModel>();
            if (isStartPoint)
                tempWamp = WAMp.Where(t => mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(0), t.CrvZ0.GetEndPoint(0), a) | mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(0), t.CrvZ0.GetEndPoint(1), a)).ToList()
                            .Where(t => !t.isDone & !(mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(0), t.CrvZ0.GetEndPoint(0), a) & mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(1), t.CrvZ0.GetEndPoint(1), a)) & !(mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(0), t.CrvZ0.GetEndPoint(1), a) & mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(1), t.CrvZ0.GetEndPoint(0), a))).ToList();
            else
                tempWamp = WAMp.Where(t => mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(1), t.CrvZ0.GetEndPoint(0), a) | mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(1), t.CrvZ0.GetEndPoint(1), a)).ToList()
                            .Where(t => !t.isDone & !(mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(0), t.CrvZ0.GetEndPoint(0), a) & mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(1), t.CrvZ0.GetEndPoint(1), a)) & !(mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(0), t.CrvZ0.GetEndPoint(1), a) & mFunction.XYCompare(curWamp.CrvZ0.GetEndPoint(1), t.CrvZ0.GetEndPoint(0), a))).ToList();
            reztempWamp = tempWamp;
            return tempWamp.Count > 1;
        }
        /// <summary>
        /// Appends List2 to List1 in place and returns List1 itself, so the caller's first list is
        /// changed.
        /// </summary>
        public static List<List<clSection>> AddTwoList(List<List<clSection>> List1, List<List<clSection>> List2)
        {
            List1.AddRange(List2);
            return List1;
        }
        /// <summary>
        /// Returns the index of the first free wall sharing any endpoint with wall idx, using
        /// tolerance argument 2, or -1 when there is none. Lower indices win.
        /// </summary>
        public static int GetNeighbor(int idx, List<clWallAnaliticModel> WAMp)
        {
            double Epsilon = 2;
            for (int i = 0; i <= WAMp.Count - 1; i++)
            {
                if (i == idx)
                    continue;
                if (WAMp[i].isDone)
                    continue;
                if (mFunction.XYCompare(WAMp[idx].CrvZ0.GetEndPoint(0), WAMp[i].CrvZ0.GetEndPoint(0), (int)Math.Round(Epsilon)))
                    return i;
                if (mFunction.XYCompare(WAMp[idx].CrvZ0.GetEndPoint(1), WAMp[i].CrvZ0.GetEndPoint(1), (int)Math.Round(Epsilon)))
                    return i;
                if (mFunction.XYCompare(WAMp[idx].CrvZ0.GetEndPoint(0), WAMp[i].CrvZ0.GetEndPoint(1), (int)Math.Round(Epsilon)))
                    return i;
                if (mFunction.XYCompare(WAMp[idx].CrvZ0.GetEndPoint(1), WAMp[i].CrvZ0.GetEndPoint(0), (int)Math.Round(Epsilon)))
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Same search as GetNeighbor, but with the caller's Epsilon. This is the step GetQUEUE
        /// uses.
        /// </summary>
        public static int GetNeighborUPGRD(int idx, List<clWallAnaliticModel> WAMp, double Epsilon)
        {
            for (int i = 0; i <= WAMp.Count - 1; i++)
            {
                if (i == idx)
                    continue;
                if (WAMp[i].isDone)
                    continue;
                if (WAMp[idx].CrvZ0.GetEndPoint(0).NiX().XYCompare(WAMp[i].CrvZ0.GetEndPoint(0), Epsilon))
                    return i;
                if (WAMp[idx].CrvZ0.GetEndPoint(1).NiX().XYCompare(WAMp[i].CrvZ0.GetEndPoint(1), Epsilon))
                    return i;
                if (WAMp[idx].CrvZ0.GetEndPoint(0).NiX().XYCompare(WAMp[i].CrvZ0.GetEndPoint(1), Epsilon))
                    return i;
                if (WAMp[idx].CrvZ0.GetEndPoint(1).NiX().XYCompare(WAMp[i].CrvZ0.GetEndPoint(0), Epsilon))
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Builds an adjacency list in which entry i lists every j whose endpoint meets an endpoint
        /// of curve i, tested over four pairings with tolerance argument 2. j is added once per
        /// matching pairing, so two curves sharing both ends list each other twice. Pairs involving
        /// a curve whose tessellation closes on itself are skipped, leaving such curves with no
        /// neighbours.
        /// </summary>
        public static List<List<int>> GetNumberTouchingCurves(List<Curve> crvs)
         {
            const int E2P = 2;
            List<List<int>> ret = new List<List<int>>();
            var loopTo = crvs.Count - 1;
            for (int i = 0; i <= loopTo; i++)
            {
                List<int> numbers = new List<int>();
                var loopTo1 = crvs.Count - 1;
                for (int j = 0; j <= loopTo1; j++)
                {
                    if (i == j)
                        continue;

                    if (!IsCircle(crvs[i]) && !IsCircle(crvs[j]))
                    {
                        if (mFunction.XYZCompare(crvs[i].GetEndPoint(0), crvs[j].GetEndPoint(0), E2P))
                            numbers.Add(j);
                        if (mFunction.XYZCompare(crvs[i].GetEndPoint(1), crvs[j].GetEndPoint(1), E2P))
                            numbers.Add(j);
                        if (mFunction.XYZCompare(crvs[i].GetEndPoint(0), crvs[j].GetEndPoint(1), E2P))
                            numbers.Add(j);
                        if (mFunction.XYZCompare(crvs[i].GetEndPoint(1), crvs[j].GetEndPoint(0), E2P))
                            numbers.Add(j);
                    }
                }
                ret.Add(numbers);
            }
            return ret;
         }
        /// <summary>
        /// Depth-first search for loops. aNumbers is the current path, ending with iRoot. Each
        /// neighbour of iRoot is pushed, checked, and then either popped at once or searched from
        /// by recursion. Each call pops its own last entry before returning, so the caller's path
        /// is unchanged after each iteration, and the top-level call from GetListLoops leaves
        /// aNumbers empty. Closed paths are copied into Result with the first index repeated at the
        /// end.
        /// </summary>
        public static List<List<int>> GetLoopCurvs(List<Curve> crvs, int iRoot, List<List<int>> aarrNumbers, ref List<int> aNumbers, ref List<List<int>> Result)
        {
            var loopTo = aarrNumbers[iRoot].Count - 1;
            for (int i = 0; i <= loopTo; i++)
            {    
                aNumbers.Add(aarrNumbers[iRoot][i]);
                // Two curves, at least one of them cyclic, that share both endpoints close a loop
                // on their own, such as two arcs forming a circle. The loop is stored as [a, b,
                // a].
                if (aNumbers.Count == 2)
                {
                    if (crvs[aNumbers[0]].IsCyclic | crvs[aNumbers[1]].IsCyclic)
                    {
                        if (mRecurs.isClosedLoop(crvs[aNumbers[0]], crvs[aNumbers[1]]))
                        {
                            List<int> tmpRes = new List<int>();
                            tmpRes = GetClone(aNumbers);
                            tmpRes.Add(tmpRes[0]);
                            Result.Add(GetClone(tmpRes));
                            aNumbers.RemoveAt(aNumbers.Count - 1);
                            continue;
                        }
                    }
                }
                else if (aNumbers.Count > 2)
                   {
                    // Stepping straight back to the curve before the previous one is a reversal
                    // rather than progress, so it is dropped.
                    if (aNumbers[aNumbers.Count - 3] == aNumbers[aNumbers.Count - 1])
                    {
                        aNumbers.RemoveAt(aNumbers.Count - 1);
                        continue;
                    }
                    // Paths whose newest three curves all meet at one point are dropped.
                    if (IsCommonPoint(aNumbers, crvs))
                    {
                         aNumbers.RemoveAt(aNumbers.Count - 1);
                        continue;
                    }
                    // Returning to the root closes a loop. Worked triangle with curves 0, 1 and 2:
                    // the path grows [0,1], then [0,1,2], then [0,1,2,0], which passes the checks
                    // above and is recorded.
                    if (aNumbers[0] == aNumbers[aNumbers.Count - 1])
                     {
                        Result.Add(GetClone(aNumbers));
                        aNumbers.RemoveAt(aNumbers.Count - 1);
                        continue;
                    }
                    // Any other repeat of an index already on the path would revisit a curve, so
                    // the path is cut there.
                    if (isManyMembers(aNumbers))
                    {
                        aNumbers.RemoveAt(aNumbers.Count - 1);
                        continue;
                    }
                }
                GetLoopCurvs(crvs, aNumbers[aNumbers.Count - 1], aarrNumbers, ref aNumbers, ref Result);
            }
            // Pops iRoot, the entry the caller pushed, which restores the caller's path.
            aNumbers.RemoveAt(aNumbers.Count - 1);
            return Result;
        }
        /// <summary>
        /// True when paths i and j hold the same indices after dropping their first entry, ignoring
        /// order. The first entry is dropped because it repeats as the last.
        /// </summary>
        public static bool LICompare(List<List<int>> aarrNumber, int i, int j)
        {

            var tmp1 = new List<int>();
            tmp1 = GetClone(aarrNumber[i]);
            tmp1.RemoveAt(0);
            tmp1.Sort();
            List<int> tmp2 = new List<int>();
            tmp2 = GetClone(aarrNumber[j]);
            tmp2.RemoveAt(0);
            tmp2.Sort();
            if (CompareIntArray(tmp1, tmp2))
                return true;
            return false;
        }
        /// <summary>
        /// True when the first and last tessellation points match at precision 10, so a closed
        /// curve such as a full circle counts while an open arc does not.
        /// </summary>
        public static bool IsCircle(Autodesk.Revit.DB.Curve crv)
        {
            IList<XYZ> pts = crv.Tessellate();
            List<XYZ> pts_list = (List<XYZ>)pts;
            if (mFunction.XYZCompare(pts_list[0], pts_list[pts_list.Count - 1], 10))
                return true;
            return false;
        }
        /// <summary>
        /// True when the two curves share both endpoints, in the same or the opposite direction, at
        /// precision 10.
        /// </summary>
        public static bool isClosedLoop(Curve crv1, Curve crv2)
        {
            XYZ pt1_i = crv1.GetEndPoint(0);
            XYZ pt1_j = crv1.GetEndPoint(1);
            XYZ pt2_i = crv2.GetEndPoint(0);
            XYZ pt2_j = crv2.GetEndPoint(1);
            if (mFunction.XYZCompare(pt1_i, pt2_i, 10) & mFunction.XYZCompare(pt1_j, pt2_j, 10))
                return true;
            if (mFunction.XYZCompare(pt1_i, pt2_j, 10) & mFunction.XYZCompare(pt1_j, pt2_i, 10))
                return true;
            return false;
        }
        /// <summary>
        /// Copies the list element by element. Loops stored in Result need their own list because
        /// aNumbers keeps being pushed and popped.
        /// </summary>
        public static List<int> GetClone(List<int> aNumbers)
        {
            List<int> retlist = new List<int>();
            int i;
            var loopTo = aNumbers.Count - 1;
            for (i = 0; i <= loopTo; i++)
                retlist.Add(aNumbers[i]);
            return retlist;
        }
        /// <summary>
        /// Returns true when an endpoint of the newest curve on the path meets an endpoint of the
        /// previous curve and also an endpoint of the curve before that, all at tolerance argument
        /// 2. For paths longer than three, it runs the same test with the first curve as newest,
        /// the second curve as previous, and the second-to-last curve as the third.
        /// </summary>
        public static bool IsCommonPoint(List<int> aNumbers, List<Curve> crvs)
         {
            double E2P = 2;
            // Start point
            Curve crv1 = crvs[aNumbers[aNumbers.Count - 1]];
            Curve crv2 = crvs[aNumbers[aNumbers.Count - 2]];
            Curve crv3 = crvs[aNumbers[aNumbers.Count - 3]];
            XYZ ipt = crv1.GetEndPoint(0);
            if (mFunction.XYZCompare(ipt, crv2.GetEndPoint(0), (int)Math.Round(E2P)))
            {
                if (mFunction.XYZCompare(ipt, crv3.GetEndPoint(0), (int)Math.Round(E2P)) | mFunction.XYZCompare(ipt, crv3.GetEndPoint(1), (int)Math.Round(E2P)))
                    return true;
            }

            if (mFunction.XYZCompare(ipt, crv2.GetEndPoint(1), (int)Math.Round(E2P)))
            {
                if (mFunction.XYZCompare(ipt, crv3.GetEndPoint(0), (int)Math.Round(E2P)) | mFunction.XYZCompare(ipt, crv3.GetEndPoint(1), (int)Math.Round(E2P)))
                    return true;
            }

            // End point
            ipt = crv1.GetEndPoint(1);
            if (mFunction.XYZCompare(ipt, crv2.GetEndPoint(0), (int)Math.Round(E2P)))
            {
                if (mFunction.XYZCompare(ipt, crv3.GetEndPoint(0), (int)Math.Round(E2P)) | mFunction.XYZCompare(ipt, crv3.GetEndPoint(1), (int)Math.Round(E2P)))
                    return true;
            }

            if (mFunction.XYZCompare(ipt, crv2.GetEndPoint(1), (int)Math.Round(E2P)))
            {
                if (mFunction.XYZCompare(ipt, crv3.GetEndPoint(0), (int)Math.Round(E2P)) | mFunction.XYZCompare(ipt, crv3.GetEndPoint(1), (int)Math.Round(E2P)))
                    return true;
            }

            if (aNumbers.Count > 3)
            {
                // Start point
                crv1 = crvs[aNumbers[0]];
                crv2 = crvs[aNumbers[1]];
                crv3 = crvs[aNumbers[aNumbers.Count - 2]];
                ipt = crv1.GetEndPoint(0);
                if (mFunction.XYZCompare(ipt, crv2.GetEndPoint(0), (int)Math.Round(E2P)))
                {
                    if (mFunction.XYZCompare(ipt, crv3.GetEndPoint(0), (int)Math.Round(E2P)) | mFunction.XYZCompare(ipt, crv3.GetEndPoint(1), (int)Math.Round(E2P)))
                        return true;
                }

                if (mFunction.XYZCompare(ipt, crv2.GetEndPoint(1), (int)Math.Round(E2P)))
                {
                    if (mFunction.XYZCompare(ipt, crv3.GetEndPoint(0), (int)Math.Round(E2P)) | mFunction.XYZCompare(ipt, crv3.GetEndPoint(1), (int)Math.Round(E2P)))
                        return true;
                }

                // End point
                ipt = crv1.GetEndPoint(1);
                if (mFunction.XYZCompare(ipt, crv2.GetEndPoint(0), (int)Math.Round(E2P)))
                {
                    if (mFunction.XYZCompare(ipt, crv3.GetEndPoint(0), (int)Math.Round(E2P)) | mFunction.XYZCompare(ipt, crv3.GetEndPoint(1), (int)Math.Round(E2P)))
                        return true;
                }

                if (mFunction.XYZCompare(ipt, crv2.GetEndPoint(1), (int)Math.Round(E2P)))
                {
                    if (mFunction.XYZCompare(ipt, crv3.GetEndPoint(0), (int)Math.Round(E2P)) | mFunction.XYZCompare(ipt, crv3.GetEndPoint(1), (int)Math.Round(E2P)))
                        return true;
                }
            }

            return false;
         }
        /// <summary>
        /// True when the last index already appears earlier in the list.
        /// </summary>
        public static bool isManyMembers(List<int> aNumber)
        {
            for (int i = 0; i <= aNumber.Count - 2; i++)
            {
                if (aNumber[i] == aNumber[aNumber.Count - 1])
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Compares two lists element by element. A null second list or a difference in count gives
        /// false.
        /// </summary>
        public static bool CompareIntArray(List<int> ar1, List<int> ar2)
        {
            bool ret = true;
            if (Information.IsNothing(ar2))
                return false;
            if (ar1.Count != ar2.Count)
                return false;
            for (int i = 0; i <= ar1.Count - 1; i++)
            {
                if (ar1[i] != ar2[i])
                    return false;
            }
            return ret;
        }
        /// <summary>
        /// Fills AboveGround and UnderGround and always returns null. Profile and earth curves go
        /// through CurveYZChange and are split at their crossings, and loops are found over the
        /// combined list. A loop is kept for a side when rays from its curves toward a level past
        /// that side cross no earth curve. Loops whose points all lie on another loop are then
        /// dropped, and the survivors are passed through CurveYZChange again.
        /// </summary>
        public static object GetAboveUnderGround(Document doc, List<CurveLoop> profileloops, List<Curve> ForwardEarth, 
                    ref List<CurveLoop> AboveGround, ref List<CurveLoop> UnderGround)
        {
            List<Curve> ProfLstCrv = new List<Curve>();
            List<Curve> EarthLstCrv = new List<Curve>();
            GetListsFromProfileloopsAndEarth(doc, profileloops, ForwardEarth, ref ProfLstCrv, ref EarthLstCrv);
            List<Curve> bc = new List<Curve>();
            bc.AddRange(ProfLstCrv);
            bc.AddRange(EarthLstCrv);
            // bc lists profile curves and then earth curves. The next line gives ProfLstCrv the
            // same order, so a loop index names the same curve in both lists.
            List<List<int>> getLoopCurves = mRecurs.GetListLoops(bc);
            ProfLstCrv.AddRange(EarthLstCrv);
            // Yel and Yet sit one unit below the lowest Y and above the highest Y of all curves,
            // so every ray drawn to them has nonzero length and reaches past all curves.
            double Yel = ProfLstCrv.Select(f => Math.Min(f.GetEndPoint(0).Y, f.GetEndPoint(1).Y)).Min() - 1;
            double Yet = ProfLstCrv.Select(f => Math.Max(f.GetEndPoint(0).Y, f.GetEndPoint(1).Y)).Max() + 1;
            // conturular1 holds loops whose rays toward lower Y at Yel cross no earth curve; these
            // become UnderGround. conturular2 uses rays toward Yet and becomes AboveGround.
            List<List<int>> conturular1 = getCountur(doc, getLoopCurves, ProfLstCrv, Yel, EarthLstCrv);
            List<List<int>> conturular2 = getCountur(doc, getLoopCurves, ProfLstCrv, Yet, EarthLstCrv);
            List<List<iCurve>> loloc1 = ListOfIntegerToListOfListOfiCurve(conturular1, bc);
            UnderGround = DistinctListOfCurve(loloc1);
            for (int i = 0; i <= UnderGround.Count - 1; i++)
            {
                CurveLoop tcl = new CurveLoop();
                foreach (Curve j in UnderGround[i])
                    tcl.Append(j.CurveYZChange());
                UnderGround[i] = tcl;
            }
            List<List<iCurve>> loloc2 = ListOfIntegerToListOfListOfiCurve(conturular2, bc);
            AboveGround = DistinctListOfCurve(loloc2);
            for (int i = 0; i <= AboveGround.Count - 1; i++)
            {
                CurveLoop tcl = new CurveLoop();
                foreach (Curve j in AboveGround[i])
                    tcl.Append(j.CurveYZChange());
                AboveGround[i] = tcl;
            }
            return null;
        }
        /// <summary>
        /// Working from the last loop back, removes every loop whose points all match points of
        /// another loop and which has no more points than that loop. Each survivor is then turned
        /// into a CurveLoop. Of two identical loops, the later one is removed first and the earlier
        /// one then has no twin left, so one is kept. loloc is changed in place.
        /// </summary>
        public static List<CurveLoop> DistinctListOfCurve(List<List<iCurve>> loloc)
        {
            List<CurveLoop> ret = new List<CurveLoop>();
            var i0 = loloc.Count - 1;
            while (i0 >= 0)
            {
                var a1 = GetAllPointsFromListOfiCurve(loloc[i0]);
                for (int i1 = 0; i1 <= loloc.Count - 1; i1++)     
                    if (i0 != i1)
                    {
                        var a2 = GetAllPointsFromListOfiCurve(loloc[i1]);
                        if (isXYZ1AllinXYZ2(a1, a2))
                        {
                            loloc.RemoveAt(i0);
                            break;
                        }
                    }
                i0 -= 1;
            }
            var loopTo2 = loloc.Count - 1;
            for (i0 = 0; i0 <= loopTo2; i0++)
                ret.Add(ListOfiCurveToCurveLoop(loloc[i0]));
            return ret;
        }
        /// <summary>
        /// Appends the curves in order, comparing each one after the first with the last curve
        /// appended. If its start is within 0.001 of that curve's end it is kept; otherwise it is
        /// reversed. Unless the gap is exactly zero, its start is then set to the previous end.
        /// Example: a gap of 0.0004 keeps the curve's direction but moves its start by 0.0004 onto
        /// the previous end.
        /// </summary>
        public static CurveLoop ListOfiCurveToCurveLoop(List<iCurve> lst)
        {
            CurveLoop ret = new CurveLoop();
            for (int i = 0; i < lst.Count; i++)
                if (ret.Count() > 0)
                {
                    iCurve ic;
                    var d = ret.ElementAtOrDefault(i - 1).GetEndPoint(1).DistanceTo(lst[i].GetEndPoint(0));
                    if (d < 0.001)
                        ic = lst[i];
                    else
                    {
                        ic = (iCurve)lst[i].CreateReversed();
                        d = ret.ElementAtOrDefault(i - 1).GetEndPoint(1).DistanceTo(lst[i].GetEndPoint(0));
                    }
                    if (d == 0.0d)
                        ret.Append(ic.C);
                    else
                    {
                        ic.SetStartPoint(ret.ElementAtOrDefault(i - 1).GetEndPoint(1));
                        ret.Append(ic.C);
                    }
                }
                else
                    ret.Append(lst[i].C);
            return ret;
        }
        /// <summary>
        /// True when every point of XYZ1 has a match in XYZ2 at precision 3, and XYZ1 has no more
        /// points than XYZ2. FirstOrDefault gives null when nothing matches.
        /// </summary>
        public static bool isXYZ1AllinXYZ2(List<XYZ> XYZ1, List<XYZ> XYZ2)
        {
            if (XYZ1.Count > XYZ2.Count) return false;
            for (int i = 0; i <= XYZ1.Count - 1; i++)
                if (Information.IsNothing(XYZ2.Where(t => mFunction.XYZCompare(t, XYZ1[i], 3)).FirstOrDefault()))
                    return false;
            return true;
        }
        /// <summary>
        /// Collects each curve's start and then the last curve's end, so a loop of n curves gives n
        /// + 1 points, with the closing point listed twice.
        /// </summary>
        public static List<XYZ> GetAllPointsFromListOfiCurve(List<iCurve> lst)
        {
            List<XYZ> ret = new List<XYZ>();
            for (int i = 0; i <= lst.Count - 1; i++)
                ret.Add(lst[i].StartPoint());
            ret.Add(lst[lst.Count - 1].EndPoint());
            return ret;
        }
            /// <summary>
            /// Turns each index loop into a list of iCurve taken from lstofcrv, fitting each curve
            /// to the previous one by Touch. "ee" and "ss" add the curve reversed, "es" and "se"
            /// add it as is, and any other result leaves the curve out.
            /// </summary>
            public static List<List<iCurve>> ListOfIntegerToListOfListOfiCurve(List<List<int>> Contur, List<Curve> lstofcrv)
        {
            List<List<iCurve>> ret = new List<List<iCurve>>();
            foreach (List<int> i0 in Contur)
            {
                List<iCurve> tmp = new List<iCurve>();
                foreach (int i1 in i0)
                {
                    if (tmp.Count == 0)        
                        tmp.Add(lstofcrv[i1].NiC());
                    else
                    {
                        switch (tmp[tmp.Count - 1].Touch(lstofcrv[i1].NiC()))
                        {
                            case "es":
                                {
                                    tmp.Add(lstofcrv[i1].NiC());
                                    break;
                                }

                            case "ee":
                                {
                                    tmp.Add((iCurve)lstofcrv[i1].NiC().CreateReversed());
                                    break;
                                }

                            case "ss":
                                {
                                    tmp.Add((iCurve)lstofcrv[i1].NiC().CreateReversed());
                                    break;
                                }

                            case "se":
                                {
                                    tmp.Add(lstofcrv[i1].NiC());
                                    break;
                                }
                        }
                    }
                }

                // If the first curve's start meets the second curve's end, every curve is reversed
                // in place while the list order stays the same.
                if (tmp.Count > 1)
                {
                    if (tmp[0].Touch(tmp[1]) == "se")
                    {
                        for (int i2 = 0; i2 <= tmp.Count - 1; i2++)
                            tmp[i2] = (iCurve)tmp[i2].CreateReversed();
                    }
                }

                ret.Add(tmp);
            }

            return ret;
        }
        /// <summary>
        /// Returns the loops of q for which no start point, end point or chord midpoint of any
        /// member curve, cast toward YValue, crosses an earth curve. The first curve in a loop that
        /// hits ends the check for that loop.
        /// </summary>
        public static List<List<int>> getCountur(Document doc, List<List<int>> q, List<Curve> lstcrv, double YValue, List<Curve> lstEarth)
        {
            List<XYZ> lstXYZEarth = new List<XYZ>();
            // Union drops exactly equal points. The first and last points are saved before the
            // tolerant Distinct with XYZComparer and put back in the first and last slots
            // afterwards.
            lstXYZEarth = lstEarth.Select(f => f.GetEndPoint(0)).ToList().Union(lstEarth.Select(f => f.GetEndPoint(1)).ToList()).ToList();
            XYZ pmin = lstXYZEarth[0];
            XYZ pmax = lstXYZEarth[lstXYZEarth.Count - 1];
            lstXYZEarth = lstXYZEarth.Distinct(new XYZComparer()).ToList();
            lstXYZEarth[0] = pmin;
            lstXYZEarth[lstXYZEarth.Count - 1] = pmax;
            List<List<int>> ret = new List<List<int>>();
            for (int i0 = 0; i0 <= q.Count - 1; i0++)
            {
                bool lgcIntersectsEarth = false;
                for (int i1 = 0; i1 <= q[i0].Count - 1; i1++)
                {
                    int i2 = q[i0][i1];
                    XYZ p1 = lstcrv[i2].GetEndPoint(0);
                    XYZ p2 = lstcrv[i2].GetEndPoint(1);
                    // pm is the midpoint of the chord between the endpoints, not the midpoint of
                    // the curve itself.
                    XYZ pm = (p1 + p2) / 2d;
                    for (int i3 = 0; i3 <= lstEarth.Count - 1; i3++)
                    {
                        Curve c = lstEarth[i3];
                        if (isIntersectionInPoint(doc, c, p1, YValue, lstXYZEarth))
                        {
                            lgcIntersectsEarth = true;
                            break;
                        }
                        if (isIntersectionInPoint(doc, c, p2, YValue, lstXYZEarth))
                        {
                            lgcIntersectsEarth = true;
                            break;
                        }
                        if (isIntersectionInPoint(doc, c, pm, YValue, lstXYZEarth))
                        {
                            lgcIntersectsEarth = true;
                            break;
                        }
                    }
                    if (lgcIntersectsEarth)
                        break;
                }

                if (!lgcIntersectsEarth)
                    ret.Add(q[i0]);
            }

            return ret;
        }
        /// <summary>
        /// A point within 0.001 of the earth curve lies on it and counts as no crossing. Otherwise
        /// a line is drawn from p, parallel to the Y axis, to YValue, and any intersection with the
        /// earth curve returns true.
        /// </summary>
        public static bool isIntersectionInPoint(Document doc, Curve crEarth, XYZ p, double YValue, List<Autodesk.Revit.DB.XYZ> lstXYZEarth)
        {
            double E3i = 0.001;
            if (crEarth.Distance(p) <= E3i)
                return false;
            Line ll2 = Line.CreateBound(p, new XYZ(p.X, YValue, p.Z));
            List<XYZ> lstpnts = mFunction.GetIntersection(doc, ll2, crEarth);
            if (lstpnts.Any())
            {
                for (int i = 0; i <= lstpnts.Count - 1; i++)
                {
                    XYZ pInt = lstpnts[i];
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Copies every profile curve and earth curve through CurveYZChange into the two lists. It
        /// then splits each profile curve and each earth curve at the first intersection point of
        /// every pair. A split replaces the curve at its index with the first piece and inserts the
        /// second piece right after it. Both while loops read Count on every pass, so the inserted
        /// pieces are tested against the earth curves too.
        /// </summary>
        public static void GetListsFromProfileloopsAndEarth(Document doc, List<CurveLoop> profileloops, List<Curve> ForwardEarth,
            ref List<Curve> ProfLstCrv, ref List<Curve> EarthLstCrv)
        {
            int i;
            int j;
            var loopTo = profileloops.Count - 1;
            for (i = 0; i <= loopTo; i++)
            {
                var loopTo1 = profileloops[i].Count() - 1;
                for (j = 0; j <= loopTo1; j++)
                    ProfLstCrv.Add(profileloops[i].ElementAtOrDefault(j).CurveYZChange());
            }

            var loopTo2 = ForwardEarth.Count - 1;
            for (i = 0; i <= loopTo2; i++)
                EarthLstCrv.Add(ForwardEarth[i].CurveYZChange());
            i = 0;
            j = 0;
            while (i <= ProfLstCrv.Count - 1)
            {
                j = 0;
                while (j <= EarthLstCrv.Count - 1)
                {
                    var ipt = new List<XYZ>();
                    // The intersection helper is chosen by the application's version number.
                    int Version = Convert.ToInt32(doc.Application.VersionNumber);
                    if (Version < 2027)
                    {
                        ipt = GeomUtils.GetCurvesPointsOld(ProfLstCrv[i], EarthLstCrv[j]);
                    }
                    else
                    {
                        ipt = GeomUtils.GetCurvesPointsNew(ProfLstCrv[i], EarthLstCrv[j]);
                    }
                    if (ipt.Any())
                    {
                        List<Curve> retcurves1 = default, retcurves2 = default;
                        // Only the first intersection point is used for each pair; further
                        // crossings on the same pair are found when the pieces are tested.
                        // ParseCurve returns one curve when the point is at an end and none for
                        // unsupported types, so Count > 1 means a real split.
                        retcurves1 = mRecurs.ParseCurve(ProfLstCrv[i], ipt[0]);
                        if (retcurves1.Count > 1)
                        {
                            ProfLstCrv[i] = retcurves1[0];
                            ProfLstCrv.Insert(i + 1, retcurves1[1]);
                        }

                        retcurves2 = mRecurs.ParseCurve(EarthLstCrv[j], ipt[0]);
                        if (retcurves2.Count > 1)
                        {
                            EarthLstCrv[j] = retcurves2[0];
                            EarthLstCrv.Insert(j + 1, retcurves2[1]);
                        }
                    }
                    j += 1;
                }

                i += 1;
            }
        }
        /// <summary>
        /// Dispatches on the exact runtime type. Lines and Hermite splines are split, while arcs,
        /// ellipses and any other type give an empty list.
        /// </summary>
        public static List<Curve> ParseCurve(Curve crv, XYZ p)
        {
            List<Curve> ret = new List<Curve>();
            Type ttype = crv.GetType();
            if (ttype == typeof(Line))
                ret = SplitLine(p, crv);
            else if (ttype == typeof(Arc))
            {
            }
            else if (ttype == typeof(Ellipse))
            ;
            else if (ttype == typeof(HermiteSpline))
                ret = SplitHermitSpline(p, crv);
            return ret;
        }
        /// <summary>
        /// Returns the whole line when ipt is within 0.1 of either end or matches the start at
        /// precision 10; otherwise returns two lines, start to ipt and ipt to end. Example: (0,0,0)
        /// to (10,0,0) cut at (4,0,0) gives lengths 4 and 6, while a cut at (0.05,0,0) keeps the
        /// line. Both lines are built before either is added, so any exception returns an empty
        /// list.
        /// </summary>
        public static List<Curve> SplitLine(XYZ ipt, Curve crvz0)
        {
            List<Curve> ret = new List<Curve>();
            try
            {
                var lv1 = crvz0.GetEndPoint(0);
                var lv2 = crvz0.GetEndPoint(1);
                bool lic1 = mFunction.XYZCompare(ipt, lv1, 10);
                bool lic2 = mFunction.XYZCompare(ipt, lv1, 10);
                bool lic3 = ipt.DistanceTo(lv1) < 0.1;
                bool lic4 = ipt.DistanceTo(lv2) < 0.1;
                bool lic12 = lic1 | lic2 | lic3 | lic4;
                if (lic12)
                {
                    ret.Add(crvz0);
                    return ret;
                }
                Line line1 = Line.CreateBound(crvz0.GetEndPoint(0), ipt);
                Line line2 = Line.CreateBound(ipt, crvz0.GetEndPoint(1));
                ret.Add(line1);
                ret.Add(line2);
            }
            catch (Exception)
            {
            }

            return ret;
        }
        /// <summary>
        /// Splits a Hermite spline at ipt by rebuilding two non-periodic splines from its
        /// tessellation points. The whole curve is kept when ipt is near an end.
        /// </summary>
        public static List<Curve> SplitHermitSpline(XYZ ipt, Curve crvz0)
        {
            List<Curve> ret = new List<Curve>();
            bool lic1 = mFunction.XYZCompare(ipt, crvz0.GetEndPoint(0), 10);
            bool lic2 = mFunction.XYZCompare(ipt, crvz0.GetEndPoint(0), 10);
            bool lic3 = ipt.DistanceTo(crvz0.GetEndPoint(0)) < 0.1;
            bool lic4 = ipt.DistanceTo(crvz0.GetEndPoint(1)) < 0.1;
            bool lic12 = lic1 | lic2 | lic3 | lic4;
            // A cut point near either end keeps the whole curve.
            if (lic12)
            {
                ret.Add(crvz0);
                return ret;
            }
            ipt = ipt.Z0();
            IList<XYZ> pts = crvz0.Tessellate();
            XYZ[] pts_arr = new XYZ[0];
            List<XYZ> pts_lst = (List<XYZ>)pts;
            int ptsi = -1;
            // The running minimum is held as a rounded integer, so distances are compared at
            // whole-unit resolution; the first point is always taken as a starting candidate.
            int minmaxDis = (int)Math.Round(crvz0.Length);
            // Searching from index 1, a tessellation point that matches ipt at XYCompare precision
            // 3 becomes the split point, shared by both halves. Example: points p0 to p4 matched
            // at p2 give p0, p1, p2 and p2, p3, p4.
            for (int i = 1; i <= pts_lst.Count - 1; i++)
            {
                if (pts_lst[i].XYCompare(ipt, 3))
                {
                    pts_arr = new XYZ[i + 1];
                    pts_lst.CopyTo(0, pts_arr, 0, i + 1);
                    HermiteSpline hs1 = HermiteSpline.Create(pts_arr.ToList(), false);
                    ret.Add(hs1);
                    XYZ[] pts_arr2 = new XYZ[pts_lst.Count - i];

                    checked
                    {
                        pts_lst.CopyTo(i, pts_arr2, 0, pts_lst.Count - i);
                    }

                    HermiteSpline hs2 = HermiteSpline.Create(pts_arr2.ToList(), false);
                    ret.Add(hs2);
                    return ret;
                }
                else
                {
                    double d4m = pts_lst[i].DistanceTo(ipt);
                    if (ptsi == -1 || d4m < minmaxDis)
                    {
                        minmaxDis = (int)Math.Round(d4m);
                        ptsi = i;
                    }
                }
            }

            // Chooses which side of the nearest tessellation point the cut point goes on, by
            // comparing distances to the points before and after it.
            if (ptsi == 0 || ptsi == pts_lst.Count - 1 || ipt.DistanceTo(pts_lst[ptsi - 1]) < ipt.DistanceTo(pts_lst[ptsi + 1]))
            {
                // ipt goes between ptsi - 1 and ptsi. Example: five points with ptsi = 2 and p1
                // nearer than p3 give p0, p1, ipt and ipt, p2, p3, p4, so pts_lst[ptsi] is only in
                // the second half.
                XYZ[] pts_arr3 = new XYZ[ptsi + 1];
                pts_lst.CopyTo(0, pts_arr3, 0, ptsi);
                pts_arr3[ptsi] = ipt;
                HermiteSpline hs1 = HermiteSpline.Create(pts_arr3.ToList(), false);
                ret.Add(hs1);
                XYZ[] pts_arr2 = new XYZ[pts_lst.Count - ptsi + 1];
                pts_arr2[0] = ipt;
                checked
                {
                    pts_lst.CopyTo(ptsi, pts_arr2, 1, pts_lst.Count - ptsi);
                }

                HermiteSpline hs2 = HermiteSpline.Create(pts_arr2.ToList(), false);
                ret.Add(hs2);
                return ret;
            }
            else
            {
                // ipt goes between ptsi and ptsi + 1. With five points and ptsi = 2, this gives
                // p0, p1, p2, ipt and ipt, p3, p4.
                XYZ[] pts_arr3 = new XYZ[ptsi + 1 + 1];
                pts_lst.CopyTo(0, pts_arr3, 0, ptsi + 1);
                pts_arr3[ptsi + 1] = ipt;
                HermiteSpline hs1 = HermiteSpline.Create(pts_arr3.ToList(), false);
                ret.Add(hs1);
                XYZ[] pts_arr2 = new XYZ[pts_lst.Count - ptsi];
                pts_arr2[0] = ipt;
                checked
                {
                    pts_lst.CopyTo(ptsi + 1, pts_arr2, 1, pts_lst.Count - ptsi - 1);
                }

                HermiteSpline hs2 = HermiteSpline.Create(pts_arr2.ToList(), false);
                ret.Add(hs2);
                return ret;
            }
        }
    }
}
