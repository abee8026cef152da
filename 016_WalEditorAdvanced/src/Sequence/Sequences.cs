/*
 * Groups Revit walls, each paired with two lists of solids, into sequences of arc walls that share
 * a center and radius and touch end to end, and trims or drops walls whose solids end in flat
 * horizontal faces. GetAllSecuences first pairs walls that hold the same solid list object, chains
 * the rest by arc contact, passes the groups through RemoveFlat, then re-chains each group.
 * DrawOldSequences edits family documents: it sorts the free-form elements of nested families by
 * which connected wall's solids they carry, copies them into the instance's family or a second
 * document, and reloads both. The chaining methods empty the list they are given.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvanced.WallWork;

namespace WalEditorAdvanced.Sequence
{
    static class Sequences
    {
        /// <summary>
        /// Splits s into chains. Each chain starts at the wall FindStartSequence picks and grows by
        /// taking from s the first wall whose arc has the same center (XYCompare with 10), a radius
        /// within 0.01 and an end within 0.1 of the newest wall's arc. For s = [B, A, C] with A–B–C
        /// touching end to end, A is taken first because B joins two walls, then B, then C, giving
        /// [[A, B, C]]. A chain closes when nothing matches or its newest wall is not an arc. s is
        /// empty on return.
        /// </summary>
        internal static List<List<(Wall, List<Solid>, List<Solid>)>> GetWallSecuences(List<(Wall, List<Solid>, List<Solid>)> s)
        {
            List<List<(Wall, List<Solid>, List<Solid>)>> topBottomWallList = new List<List<(Wall, List<Solid>, List<Solid>)>>();
            List<(Wall, List<Solid>, List<Solid>)> topBottomWalls = new List<(Wall, List<Solid>, List<Solid>)>();
            if (s.Count > 0)
            {
                var w = s[0];
                while (s.Count > 0)
                {
                    if (topBottomWalls.Count == 0)
                    {
                        // Starting a chain removes its first wall from s.
                        w = FindStartSequence(s);
                        topBottomWalls.Add(w);
                    }

                    // The chain grows only from its newest wall, so walls reachable only through
                    // the start wall's other end land in a later chain.
                    Arc fArc = w.Item1.Location.As<LocationCurve>().Curve as Arc;
                    
                    bool isJoined = false;

                    if (fArc != null)
                    {
                        // The scan restarts at index 0 each pass, so the earliest match in s order
                        // wins.
                        for (int i = 0; i <= s.Count - 1; i++)
                        {
                            Arc sArc = s[i].Item1.Location.As<LocationCurve>().Curve as Arc;
                            bool isArc2Start = false;

                            if (sArc != null)
                            {
                                if (fArc.Center.XYCompare(sArc.Center, 10) && 
                                    Math.Abs(fArc.Radius - sArc.Radius) < 0.01 && 
                                    AreTwoArcsJoined(fArc, sArc, ref isArc2Start))
                                {
                                    topBottomWalls.Add(s[i]);
                                    s.Remove(s[i]);
                                    // When the match was the last wall left in s, the chain is
                                    // stored here and s is cleared, which ends the outer loop.
                                    // Without this the last chain would never reach the result.
                                    if (s.Count == 0)
                                    {
                                        topBottomWallList.Add(topBottomWalls);
                                        s.Clear();
                                    }
                                    i++;
                                    isJoined = true;
                                    // The next pass searches from the wall just added.
                                    w = topBottomWalls.Last();
                                    break;
                                }
                            }
                        }
                    }

                    // No match or a non-arc wall: the chain is stored as it stands.
                    if (!isJoined)
                    {
                        topBottomWallList.Add(topBottomWalls);
                        
                        for (int i = topBottomWalls.Count - 1; i > 0; i--)
                            s.Remove(topBottomWalls[i]);

                        // A new list keeps the stored chain intact; the next pass starts another
                        // chain through FindStartSequence.
                        topBottomWalls = new List<(Wall, List<Solid>, List<Solid>)>();
                    }

                }
            }

            return topBottomWallList;
        }


        /// <summary>
        /// Same chaining as the overload above, for walls without solid lists.
        /// </summary>
        internal static List<List<Wall>> GetWallSecuences(List<Wall> s)
        {
            List<List<Wall>> topBottomWallList = new List<List<Wall>>();
            List<Wall> topBottomWalls = new List<Wall>();
            if (s.Count > 0)
            {
                var w = s[0];
                while (s.Count > 0)
                {
                    if (topBottomWalls.Count == 0)
                    {
                        w = FindStartSequence(s);
                        topBottomWalls.Add(w);
                    }

                    Arc fArc = w.Location.As<LocationCurve>().Curve as Arc;

                    bool isJoined = false;

                    if (fArc != null)
                    {
                        for (int i = 0; i <= s.Count - 1; i++)
                        {
                            Arc sArc = s[i].Location.As<LocationCurve>().Curve as Arc;
                            bool isArc2Start = false;

                            if (sArc != null)
                            {
                                if (fArc.Center.XYCompare(sArc.Center, 10) &&
                                    Math.Abs(fArc.Radius - sArc.Radius) < 0.01 &&
                                    AreTwoArcsJoined(fArc, sArc, ref isArc2Start))
                                {
                                    topBottomWalls.Add(s[i]);
                                    s.Remove(s[i]);
                                    if (s.Count == 0)
                                    {
                                        topBottomWallList.Add(topBottomWalls);
                                        s.Clear();
                                    }
                                    i++;
                                    isJoined = true;
                                    w = topBottomWalls.Last();
                                    break;
                                }
                            }
                        }
                    }

                    if (!isJoined)
                    {
                        topBottomWallList.Add(topBottomWalls);

                        for (int i = topBottomWalls.Count - 1; i > 0; i--)
                            s.Remove(topBottomWalls[i]);

                        topBottomWalls = new List<Wall>();
                    }

                }
            }

            return topBottomWallList;
        }
        /// <summary>
        /// Removes and returns the first entry that joins at most one other entry, i.e. a chain end
        /// or an isolated wall. When every entry joins two or more, as in a closed ring, s[0] is
        /// taken. Callers only pass a non-empty list; s[0] would throw on an empty one.
        /// </summary>
        internal static (Wall, List<Solid>, List<Solid>) FindStartSequence(List<(Wall, List<Solid>, List<Solid>)> s)
        {
            for (int i = 0; s.Count > i; i++)
            {
                if (JoinWithOneOrNothing(s[i], s))
                {
                    (Wall, List<Solid>, List<Solid>) result = s[i];
                    s.RemoveAt(i);
                    return result;
                }
            }
            var a = s[0];
            s.RemoveAt(0);
            return a;
        }
        /// <summary>
        /// Same choice as the overload above, for plain walls.
        /// </summary>
        internal static Wall FindStartSequence(List<Wall> s)
        {
            for (int i = 0; s.Count > i; i++)
            {
                if (JoinWithOneOrNothing(s[i], s))
                {
                    Wall result = s[i];
                    s.RemoveAt(i);
                    return result;
                }
            }
            var a = s[0];
            s.RemoveAt(0);
            return a;
        }
        /// <summary>
        /// Counts the other entries that pass the same center, radius and end tests used for
        /// chaining; true for zero or one such entry.
        /// </summary>
        internal static bool JoinWithOneOrNothing((Wall, List<Solid>, List<Solid>) s, List<(Wall, List<Solid>, List<Solid>)> uniqueWalls)
        {
            // The entry's own position is skipped so it is not counted as joining itself; if equal
            // entries occur twice, only the first position is skipped.
            int ind = uniqueWalls.IndexOf(s);
            Arc fWall = s.Item1.Location.As<LocationCurve>().Curve as Arc;
            int joins = 0;
            for (int i = 0; uniqueWalls.Count - 1 >= i; i++)
            {
                if (ind != i)
                {
                    Arc sWall = uniqueWalls[i].Item1.Location.As<LocationCurve>().Curve as Arc;

                    bool IS = false;
                    if (fWall.Center.XYCompare(sWall.Center, 10) && 
                        Math.Abs(fWall.Radius - sWall.Radius) < 0.01 && 
                        AreTwoArcsJoined(fWall, sWall, ref IS))
                    {
                        joins++;
                    }
                }
            }
            return joins <= 1;
        }
        /// <summary>
        /// Same count as the overload above, for plain walls.
        /// </summary>
        internal static bool JoinWithOneOrNothing(Wall s, List<Wall> uniqueWalls)
        {
            int ind = uniqueWalls.IndexOf(s);
            Arc fWall = s.Location.As<LocationCurve>().Curve as Arc;
            int joins = 0;
            for (int i = 0; uniqueWalls.Count - 1 >= i; i++)
            {
                if (ind != i)
                {
                    Arc sWall = uniqueWalls[i].Location.As<LocationCurve>().Curve as Arc;

                    bool IS = false;
                    if (fWall.Center.XYCompare(sWall.Center, 10) &&
                        Math.Abs(fWall.Radius - sWall.Radius) < 0.01 &&
                        AreTwoArcsJoined(fWall, sWall, ref IS))
                    {
                        joins++;
                    }
                }
            }
            return joins <= 1;
        }
        /// <summary>
        /// Tests four endpoint pairings in a fixed order with tolerance 0.1 and stops at the first
        /// hit. flag is true when fArc's endpoint 0 is the one touching and false when its endpoint
        /// 1 is. Example: fArc ends at (1, 0, 0) and sArc starts at (1, 0.05, 0); the second test
        /// hits at distance 0.05, so flag is false and the result true.
        /// </summary>
        internal static bool AreTwoArcsJoined(Arc fArc, Arc sArc, ref bool flag)
        {
            double t = 0.1;
            if (fArc.GetEndPoint(0).DistanceTo(sArc.GetEndPoint(0)) < t) { flag = true; return true; }
            if (fArc.GetEndPoint(1).DistanceTo(sArc.GetEndPoint(0)) < t) { flag = false; return true; }
            if (fArc.GetEndPoint(0).DistanceTo(sArc.GetEndPoint(1)) < t) { flag = true; return true; }
            if (fArc.GetEndPoint(1).DistanceTo(sArc.GetEndPoint(1)) < t) { flag = false; return true; }
            flag = false;
            return false;
        }
        /// <summary>
        /// Pairs entries that hold the same solid list object; == on List&lt;Solid&gt; compares
        /// references, so equal but separate lists never pair. Each pass takes the first entry and
        /// at most one partner, and only pairs are kept. The loop runs while two or more entries
        /// remain. For [A, B, C] where A and C share one Item2 list, the result is [[A, C]] and B
        /// is dropped.
        /// </summary>
        internal static List<List<(Wall, List<Solid>, List<Solid>)>> GetWithOneSolidSecuences(List<(Wall, List<Solid>, List<Solid>)> arcWall_sequence)
        {
            List<(Wall, List<Solid>, List<Solid>)> wls = new List<(Wall, List<Solid>, List<Solid>)>();
            // Works on a copy, so the caller's list is not emptied.
            wls.AddRange(arcWall_sequence);
            List<(Wall, List<Solid>, List<Solid>)> seqesq;
            (Wall, List<Solid>, List<Solid>) fWall;
            List<List<(Wall, List<Solid>, List<Solid>)>> returnList = new List<List<(Wall, List<Solid>, List<Solid>)>>();
            while (wls.Count - 1 > 0)
            {
                fWall = wls[0];
                seqesq = new List<(Wall, List<Solid>, List<Solid>)>();
                seqesq.Add(fWall);
                wls.RemoveAt(0);
                for (int i = 0; wls.Count - 1 >= i; i++)
                {
                    if (fWall.Item2 == wls[i].Item2 || fWall.Item3 == wls[i].Item3)
                    {
                        seqesq.Add(wls[i]);
                        wls.RemoveAt(i);
                        break;
                    }
                }
                if (seqesq.Count > 1)
                    returnList.Add(seqesq);
            }
            return returnList;

        }
        /// <summary>
        /// Builds the final sequences: pairs by shared solid list, chains of the remaining walls,
        /// flat handling, then each group split again into arc chains.
        /// </summary>
        internal static List<List<(Wall, List<Solid>, List<Solid>)>> GetAllSecuences(List<(Wall, List<Solid>, List<Solid>)> s)
        {
            List<List<(Wall, List<Solid>, List<Solid>)>> soloSeq = GetWithOneSolidSecuences(s);
            
            List<(Wall, List<Solid>, List<Solid>)> loneSeqWalls = new List<(Wall, List<Solid>, List<Solid>)>();
            // A copy minus the paired entries, so each wall is chained only once.
            loneSeqWalls.AddRange(s);

            foreach (List<(Wall, List<Solid>, List<Solid>)> seqWall in soloSeq)
            {
                if (soloSeq.Contains(seqWall))
                {
                    for (int i = seqWall.Count - 1; i >= 0; i--)
                        loneSeqWalls.Remove(seqWall[i]);
                }
            }

            // Chaining empties loneSeqWalls.
            List<List<(Wall, List<Solid>, List<Solid>)>> walles = GetWallSecuences(loneSeqWalls);
            walles.Union(soloSeq);
            // May resize walls in the model and removes entries flat on both sides.
            walles.RemoveFlat();

            List<List<(Wall, List<Solid>, List<Solid>)>> returnl = new List<List<(Wall, List<Solid>, List<Solid>)>>();
            for (int i = 0; i < walles.Count; i++)
            {
                // GetWallSecuences empties walles[i], so walles holds empty lists after this loop.
                returnl.AddRange(GetWallSecuences(walles[i]));
            }
            return returnl;
        }
        /// <summary>
        /// For each arc entry, HasFlat's code decides: 1 clears Item2 and resizes the bottom at
        /// maxZ, 2 clears Item3 and resizes the top at minZ, 3 removes the entry and resizes both.
        /// Chains left empty are removed.
        /// </summary>
        internal static void RemoveFlat(this List<List<(Wall, List<Solid>, List<Solid>)>> what)
        {
            // j advances only when the chain is kept, because RemoveAt shifts the next chain into
            // j.
            for (int j = 0; j < what.Count;)
            {
                for (int k = 0; k < what[j].Count;)
                {
                    Wall curWall = what[j][k].Item1;
                    double minZ;
                    double maxZ;
                    int num = what[j][k].HasFlat(out minZ, out maxZ);
                    if (curWall.ToiCurve().isArc() && num != 0)
                    {
                        switch (num)
                        {
                            case 1:
                                // The list is cleared in place, so any other entry holding the
                                // same list object sees it emptied too.
                                what[j][k].Item2.RemoveRange(0, what[j][k].Item2.Count);
                                WallResizer.Change(curWall, maxZ, TopBottom.Bottom, false, 0);
                                k++;
                                break;
                            case 2:
                                what[j][k].Item3.RemoveRange(0, what[j][k].Item3.Count);
                                WallResizer.Change(curWall, minZ, TopBottom.Top, false, 0);
                                k++;
                                break;
                            case 3:
                                // Removing the entry shifts the next one into k, so k is not
                                // advanced in this case.
                                what[j].RemoveAt(k);
                                WallResizer.Change(curWall, maxZ, TopBottom.Bottom, true, 0);
                                WallResizer.Change(curWall, minZ, TopBottom.Top, false, 0);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                        k++;
                }
                if (what[j].Count == 0)
                    what.RemoveAt(j);
                else j++;
            }
        }
        /// <summary>
        /// Returns 0 when neither list has a flat end, 1 when only Item2's solids have a flat
        /// upward face, 2 when only Item3's have a flat downward face, 3 when both. The reference
        /// heights come from the first solid of each list. minZ and maxZ stay 0 unless such a face
        /// is found.
        /// </summary>
        internal static int HasFlat(this (Wall, List<Solid>, List<Solid>) sex, out double minZ, out double maxZ)
        {
            minZ = 0;
            maxZ = 0;
            int r = 0;
            if (sex.Item2 == null || sex.Item2.Count < 1)
            {
                if (sex.Item3 == null || sex.Item3.Count < 1)
                    return 0;
            }
            if (sex.Item2 != null && sex.Item2.Count >= 1)
            {
                int h, k;
                double min, max;
                sex.Item2[0].GetMaxMinZ(out max, out min);
                // r ends as 1 only if every solid has the face: a hit on a non-last solid is reset
                // to 0 and a miss breaks with 0. With two solids where the first matches and the
                // second does not, r is 0.
                for (h = 0; h < sex.Item2.Count; h++)
                {
                    foreach (var face in sex.Item2[h].Faces)
                    {
                        if (IsFlatTopFace((Face)face, max))
                        {
                            maxZ = max;
                            r = 1;
                            break;
                        }
                    }
                    if (h + 1 != sex.Item2.Count)
                    {
                        if (r == 1)
                            r = 0;
                        else
                        {
                            r = 0;
                            break;
                        }
                    }
                }
            }
            int r1 = 0;
            {
                double min, max;
                if (sex.Item3 != null && sex.Item3.Count >= 1)
                {
                    int h;

                    sex.Item3[0].GetMaxMinZ(out max, out min);
                    // Same all-solids rule as above, checked against the bottom height min.
                    for (h = 0; h < sex.Item3.Count; h++)
                    {
                        foreach (var face in sex.Item3[h].Faces)
                        {
                            if (IsFlatBottomFace((Face)face, min))
                            {
                                minZ = min;
                                r1 = 1;
                                break;
                            }
                        }
                        if (h + 1 != sex.Item3.Count)
                        {
                            if (r1 == 1)
                                r1 = 0;
                            else
                            {
                                r1 = 0;
                                break;
                            }
                        }
                    }
                }
                // Combines the two results into the code RemoveFlat switches on.
                if (r == 1 && r1 == 1)
                    r = 3;
                else if (r == 0 && r1 == 1)
                    r = 2;
            }
            return r;
        }

        /// <summary>
        /// Normal at the UV origin near +Z, and the face lying at height o.
        /// </summary>
        private static bool IsFlatTopFace(Face v, double o)
        {
            return v.ComputeNormal(new UV()).IsAlmostEqualTo(new XYZ(0, 0, 1)) && IsHorizontalAt(v, o);
        }
        /// <summary>
        /// Normal at the UV origin near −Z, and the face lying at height o.
        /// </summary>
        private static bool IsFlatBottomFace(Face v, double o)
        {
            return v.ComputeNormal(new UV()).IsAlmostEqualTo(new XYZ(0, 0, -1)) && IsHorizontalAt(v, o);
        }
        /// <summary>
        /// Only planar faces count. The normal must be within 0.01 rad of straight up or down, and
        /// both ends of the face's first curve within 0.01 of o; for a horizontal plane one edge
        /// fixes its height.
        /// </summary>
        private static bool IsHorizontalAt(Face v, double o)
        {
            if (v is PlanarFace)
            {
                XYZ standart = new XYZ(0, 0, 1);
                double rad = v.ComputeNormal(new UV()).AngleTo(standart);
                if (rad < 0.01d || Math.PI - rad < 0.01d)
                {
                    if (Math.Abs(v.ToListiCurve()[0].StartPoint().Z - o) < 0.01 && Math.Abs(v.ToListiCurve()[0].EndPoint().Z - o) < 0.01)
                        return true;
                    else return false;
                }
                else return false;
            }
            else return false;
        }

        /// <summary>
        /// Returns a copy of sequence with each processed instance's connected walls added at the
        /// front or back. The instance's family and a second document are edited, filled with
        /// copied elements and reloaded.
        /// </summary>
        internal static List<(Wall, List<Solid>, List<Solid>)> DrawOldSequences(
            List<(Wall, List<Solid>, List<Solid>)> sequence, ISolidLocation solidLocation, FamilyInstance instance, Document doc,
            List<ElementId> medSolids)
        {
            var s = sequence;
            var wallsConnectedByPairs = new List<(Wall, List<Solid>, List<Solid>)>(s);
            // Family ФОСНОВЫ
            Document fDoc = doc.EditFamily(instance.Symbol.Family);
            bool Fshared = true;
            var FInterface = new FamilyWork.InterfaceCreateAndLoad.CreateAndLoadWithShared(fDoc, solidLocation.Name);
            FInterface.CreateSecondDocument(instance.Symbol.Family, ref Fshared, new XYZ());
            Document sDoc = FInterface.GetSecondDocument;

            // Each listed instance is handled on its own; instances with no arc walls in storage
            // are skipped.
            for (int i = 0; i < medSolids.Count; i++)
            {
                List<(Wall, List<Solid>, List<Solid>)> connectedByMainWalls = new List<(Wall, List<Solid>, List<Solid>)>();
                FamilyInstance medInstance = doc.GetElement(medSolids[i]) as FamilyInstance;
                List<Wall> connectedWalls = GetConnectedWalls(medInstance)
                    .Where(f => (f.ToiCurve()).isArc()).ToList();
                if (connectedWalls.Count == 0)
                    continue;

                // Family ПЕРЕХЛЕСТОВ
                Family family = medInstance.Symbol.Family;
                Document currentddoc = doc.EditFamily(family);
                Wall wall = connectedWalls[0];

                XYZ center = new XYZ();
                // ConnectedMain also sets wall and center by reference; center drives the
                // nearest-solid lookup and the ordering below.
                bool isConnectedtoMainTop = OperationForSequences.ConnectedMain(connectedWalls, s, ref wall, ref center);

                /// Family ПЕРЕХЛЕСТА - разделить солиды
                var brotherCollector = new FilteredElementCollector(currentddoc);
                List<Element> solidsFreeForms =
                    brotherCollector.OfClass(typeof(FreeFormElement)).ToList();


                Family sFamily;
                // Elements come from two levels: this family and the family of its first nested
                // instance.
                sFamily = currentddoc.GetFamilyInstances()[0].Symbol.Family;
                
                Document currentSdoc = currentddoc.EditFamily(sFamily);


                var brotherSCollector = new FilteredElementCollector(currentSdoc);
                List<Element> solidsFreeSForms =
                    brotherSCollector.OfClass(typeof(FreeFormElement)).ToList();
                
                
                List<Tuple<List<Solid>, Element, bool>> ssolids = new List<Tuple<List<Solid>, Element, bool>>();
                Options op = new Options();
                op.IncludeNonVisibleObjects = true;

                // Arguments cross: this solidsFreeForms binds to AddToList's solidsFreeSForms,
                // whose entries are tagged true, and both lists come back filtered through ref.
                AddToList(connectedByMainWalls, connectedWalls, ref solidsFreeForms, ref solidsFreeSForms, ref ssolids, op);
                var jk = OperationForSequences.FindNearestToPoint(ssolids, center);

                // Distance from the first tessellated point of each connected wall's curve to
                // center.
                var dists = connectedByMainWalls.Select((w) => w.Item1.Location.As<LocationCurve>().Curve.Tessellate()[0].DistanceTo(center)).ToList();
              
                // Connected walls go in front when the first one's start is nearer center, else at
                // the end; a single wall has equal distances and is appended.
                if (dists[0] < dists[dists.Count - 1])
                    wallsConnectedByPairs.InsertRange(0, connectedByMainWalls);
                else
                    wallsConnectedByPairs.AddRange(connectedByMainWalls);
                // In ssolids, true tags come from currentddoc's elements and false from
                // currentSdoc's. When jk.Item3 matches isConnectedtoMainTop, currentddoc's kept
                // elements go to sDoc and currentSdoc's to fDoc; otherwise the targets swap.
                if (jk.Item3 == isConnectedtoMainTop)
                {
                    AskToslides(sDoc, currentddoc, solidsFreeForms);
                    AskToslides(fDoc, currentSdoc, solidsFreeSForms);
                }
                else
                {
                    AskToslides(fDoc, currentddoc, solidsFreeForms);
                    AskToslides(sDoc, currentSdoc, solidsFreeSForms);
                }

                // Nested family documents serve only as copy sources; Close(false) drops their
                // unsaved edits.
                currentSdoc.Close(false);
                currentddoc.Close(false);

            }

            // Перезагрузка
            FamilyLoader.ReLoad(fDoc, sDoc);
            // sDoc is closed only after the reload above has used it, and fDoc only after it is
            // reloaded into doc, because Close(false) discards unsaved changes.
            sDoc.Close(false);
            FamilyLoader.ReLoad(doc, fDoc);
            fDoc.Close(false);
            return wallsConnectedByPairs;

        }
        /// <summary>
        /// Turns each element's geometry into tagged solid lists, gives the solids to the connected
        /// walls, then narrows both element lists and ssolids to elements with at least one solid
        /// taken by a wall. Every list passed by ref is replaced, and the caller sees the
        /// replacement.
        /// </summary>
        static void AddToList(List<(Wall, List<Solid>, List<Solid>)> sequence, List<Wall> connectedWalls, ref List<Element> solidsFreeSForms, ref List<Element> solidsFreeForms, ref List<Tuple<List<Solid>, Element, bool>> ssolids, Options op)
        {
            List<Tuple<List<Solid>, Element, bool>> ttSols = new List<Tuple<List<Solid>, Element, bool>>();
            List<Tuple<List<Solid>, Element, bool>> bbSols = new List<Tuple<List<Solid>, Element, bool>>();
            for (int i = 0; i < solidsFreeSForms.Count; i++)
            {
                // GetSolidsFromGeometryElement returns clones, so each solid object belongs to one
                // tuple, and the later Contains checks match these same references.
                var tempsolids = GetSolidsFromGeometryElement(solidsFreeSForms[i].get_Geometry(op));
                var tSolid = new Tuple<List<Solid>, Element, bool>(tempsolids, solidsFreeSForms[i], true);
                ttSols.Add(tSolid);
            }
            for (int i = 0; i < solidsFreeForms.Count; i++)
            {
                var tempsolids = GetSolidsFromGeometryElement(solidsFreeForms[i].get_Geometry(op));
                var tSolid = new Tuple<List<Solid>, Element, bool>(tempsolids, solidsFreeForms[i], false);
                bbSols.Add(tSolid);
            }
            ssolids.AddRange(ttSols);
            ssolids.AddRange(bbSols);

            for (int i = 0; i < connectedWalls.Count; i++)
            {
                // The solid list is rebuilt for every wall, so Solidify's removal of claimed
                // solids does not stop the next wall from claiming them as well.
                var sdfs = Solidify(connectedWalls[i], ssolids.SelectMany(s => s.Item1).ToList());
                sequence.Add(sdfs);
            }
            List<Element> solidsDoc1 = new List<Element>();
            List<Element> solidsDoc2 = new List<Element>();
            (Wall wall, List<Solid> solidsR, List<Solid> solidsL) sequence_i;
            for (int i = 0; i < sequence.Count; i++)
            {
                sequence_i = sequence[i];

                var bsSol = sequence_i.solidsL;
                var tsSol = sequence_i.solidsR;
                PairCalculateInModel(ttSols, solidsDoc1, tsSol, bsSol);
                PairCalculateInModel(bbSols, solidsDoc2, tsSol, bsSol);
            }

            // Keeps only elements that had a solid assigned to some connected wall; duplicate
            // entries in solidsDoc do not affect this.
            solidsFreeForms = solidsFreeForms.Where((e) => solidsDoc2.Contains(e)).ToList();
            solidsFreeSForms = solidsFreeSForms.Where((e) => solidsDoc1.Contains(e)).ToList();

            var score6 = new List<Tuple<List<Solid>, Element, bool>>();
            for (int i = 0; i < ssolids.Count; i++)
            {
                if (solidsFreeSForms.Contains(ssolids[i].Item2) || solidsFreeForms.Contains(ssolids[i].Item2))
                    score6.Add(ssolids[i]);
            }
            ssolids = score6;

        }

        /// <summary>
        /// Adds an element once for every one of the wall's solids found in its list, so an element
        /// can appear several times.
        /// </summary>
        static void PairCalculateInModel(List<Tuple<List<Solid>, Element, bool>> ts, List<Element> solidsDoc, List<Solid> tsSol, List<Solid> bsSol)
        {
            for (int i = 0; i < ts.Count; i++)
            {
                for (int j = 0; j < bsSol.Count; j++)
                {
                    if (ts[i].Item1.Contains(bsSol[j]))
                        solidsDoc.Add(ts[i].Item2);
                }
                for (int k = 0; k < tsSol.Count; k++)
                {
                    if (ts[i].Item1.Contains(tsSol[k]))
                        solidsDoc.Add(ts[i].Item2);
                }

            }


        }
        /// <summary>
        /// Copies elements from doc2 into doc inside a transaction on doc and regenerates before
        /// committing; an empty list opens no transaction.
        /// </summary>
        static void AskToslides(Document doc, Document doc2, List<Element> elements)
        {
            if (elements.Count > 0)
            {
                Transaction transaction = new Transaction(doc, "Налить слоек");
                CopyPasteOptions options = new CopyPasteOptions();
                transaction.Start();
                ElementTransformUtils.CopyElements(doc2, elements.ToIds().ToList(), doc, null, options);
                doc.Regenerate();
                transaction.Commit();
            }
        }
        /// <summary>
        /// Draws a vertical line through each solid's centroid spanning its bounding box Z range.
        /// When the line hits the wall's solid, a hit nearer the lower point puts the solid in
        /// topsol and one nearer the upper point puts it in botsol. Solids the line misses go in
        /// neither list and stay in fsolids. Returns (wall, botsol, topsol) and removes the claimed
        /// solids from the caller's fsolids.
        /// </summary>
        static (Wall, List<Solid>, List<Solid>) Solidify(Wall wall, List<Solid> fsolids)
        {
            List<Solid> botsol = new List<Solid>();
            List<Solid> topsol = new List<Solid>();
            for (int j = 0; j < fsolids.Count; j++)
            {
                XYZ point = fsolids[j].ComputeCentroid();
                BoundingBoxXYZ bbox = fsolids[j].GetBoundingBox();
                XYZ mintop = point.ZUpp(bbox.Max.Z + point.Z);
                XYZ minbot = point.ZUpp(bbox.Min.Z + point.Z);
                // A solid with no Z extent gives coinciding points, and Line.CreateBound rejects a
                // line that short.
                Line linetire = Autodesk.Revit.DB.Line.CreateBound(mintop, minbot);
                XYZ pont = new XYZ();
                if (IntersectLineWithFace(linetire, wall.GetSolid(), ref pont))
                {
                    if (pont.DistanceTo(mintop) > pont.DistanceTo(minbot))
                        topsol.Add(fsolids[j]);
                    else
                        botsol.Add(fsolids[j]);
                }
            }
            (Wall, List<Solid>, List<Solid>) answer;
            answer.Item1 = wall;
            answer.Item2 = botsol;
            answer.Item3 = topsol;
            if (botsol.Count > 0)
                fsolids.RemoveAll(f => botsol.Contains(f));
            if (topsol.Count > 0)
                fsolids.RemoveAll(f => topsol.Contains(f));
            return answer;
        }

        /// <summary>
        /// True when the normal's Z at UV(0, 0), rounded to two decimals, is 1 (pointing up);
        /// CheckTopFace below tests for −1.
        /// </summary>
        static bool CheckDownFace(Face f) => Math.Round(f.ComputeNormal(new UV(0, 0)).Z, 2) == 1;
        static bool CheckTopFace(Face f) => Math.Round(f.ComputeNormal(new UV(0, 0)).Z, 2) == -1;
        /// <summary>
        /// Returns at the first face, in iteration order, that overlaps the line, with p set to the
        /// first intersection point; p is left unchanged when no face overlaps.
        /// </summary>
        static bool IntersectLineWithFace(Line l, Solid s, ref XYZ p)
        {
            foreach (var face in s.Faces)
            {
                IntersectionResultArray rsArray;
                var result = ((Face)face).Intersect(l, out rsArray);
                if (result == SetComparisonResult.Overlap)
                {
                    p = rsArray[0].XYZPoint; return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Reads a comma-separated id list from the instance's storage and resolves each id through
        /// doc.GetElement(string). An element that is not a Wall makes Cast throw when enumerated.
        /// Without storage the list is empty.
        /// </summary>
        static List<Wall> GetConnectedWalls(FamilyInstance instance)
        {
            var doc = instance.Document;
            ElementStorage instanceStorage = new ElementStorage(instance);
            List<Wall> connectedWalls = new List<Wall>();
            if (!instanceStorage.noStorageToRead)
                connectedWalls = instanceStorage.Read(SFN.FI.wallIds).ToListOfString(',').Trim()
                    .Select(s => doc.GetElement(s)).Cast<Wall>().ToList();
            return connectedWalls;
        }
        /// <summary>
        /// Gathers solids from every family symbol in doc, including non-visible objects and
        /// references. Activate changes the document, so a transaction must be open when any symbol
        /// is inactive. Symbols without geometry are skipped.
        /// </summary>
        public static List<Solid> GetSolidsFromFDoc (Document doc)
        {
            var brotherCollector = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol));
            List<Solid> solidsFreeFormsedFam = new List<Solid>();
            foreach (FamilySymbol sd in brotherCollector)
            {
                var temp = new Options();
                temp.IncludeNonVisibleObjects = true;
                temp.ComputeReferences = true;
                if (sd.IsActive == false)
                    sd.Activate();
                GeometryElement src = sd.get_Geometry(temp);
                if (src != null)
                {
                    var tempsolids = GetSolidsFromGeometryElement(src);
                    if (tempsolids.Count > 0)
                        solidsFreeFormsedFam.AddRange(tempsolids);
                }
            }
            return solidsFreeFormsedFam;
        }
        /// <summary>
        /// Only top-level solids are taken; the contents of nested geometry instances are not
        /// searched. Each solid is cloned before it is added.
        /// </summary>
        public static List<Solid> GetSolidsFromGeometryElement(GeometryElement element)
        {
            List<Solid> geomSolids = new List<Solid>();

            foreach (GeometryObject geomObj in element) { if (geomObj is Solid) { Solid geomSol = geomObj as Solid; geomSolids.Add(SolidUtils.Clone(geomSol)); var faces = geomSol.GetFaces(); } }

            return geomSolids;
        }

    }

}
