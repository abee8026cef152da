using System;
using System.Linq;
using System.Collections.Generic;
using WalEditorAdvanced.StorageWork;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvancedCore;

namespace WalEditorAdvanced.General
{
    internal static class CorelationGetter
    {
        public static List<ElementId> beforeMatch;
        public static List<ElementId> afterMatch;

        internal static Correlation Run(
            List<(Wall, List<Solid>, List<Solid>)> walls,
            ISolidLocation ist)
        {
            var wallCorelation = walls.Select(v => v.Item1).ToList().Cast<Wall>().ToList();
            if (IsNew(wallCorelation, ist))
                return Correlation.New;
            if (IsEx(wallCorelation, ist))
                return Correlation.Exist;
            if (IsIn(wallCorelation, ist))
                return Correlation.InsideExisting;
            return Correlation.Mixed;
        }

        internal static Correlation Run(List<Wall> walls, ISolidLocation ist)
        {
            if (IsNew(walls, ist))
                return Correlation.New;
            if (IsEx(walls, ist))
                return Correlation.Exist;
            if (IsIn(walls, ist))
                return Correlation.InsideExisting;
            return Correlation.Mixed;
        }

        private static bool IsIn(List<Wall> walls, ISolidLocation ist)
        {
            var doc = walls.ZeroElem().Document;
#if DEBUG
            
            var db = new ElementStorage(walls.ZeroElem());
            string sam = db.VRead(ist.InstanceId).Trim();
#else
            var sam = new ElementStorage(walls.ZeroElem()).VRead(ist.InstanceId)
                .Trim();
#endif
            if (sam.Trim() == "-1" || sam.Trim() == string.Empty)
                return false;
            return IsIn(
                new ElementStorage(sam.StringToElementId()
                            .ToElement(doc).ToFamilyInstance()).VRead(SFN.FI.wallIds)
                        .ToListOfString(',')
                        .Select(v => v.Trim().StringToElementId()).ToList(),
                walls.ToIds<Wall>().ToList<ElementId>());
        }

        private static bool IsIn(List<ElementId> eb, List<ElementId> ew)
        {
            CorelationGetter.beforeMatch = new List<ElementId>();
            CorelationGetter.afterMatch = new List<ElementId>();
            int index = eb.FindIndex((Predicate<ElementId>)(el => el.Equals(ew[0])));
            if (index == -1 || index + ew.Count > eb.Count)
            {
                CorelationGetter.beforeMatch = eb;
                return false;
            }

            CorelationGetter.beforeMatch = eb.GetRange(0, index);
            CorelationGetter.afterMatch = eb.GetRange(index + ew.Count, eb.Count - index - ew.Count);
            for (int index1 = 0; index1 < ew.Count; ++index1)
            {
                if (((object)eb[index + index1]).Equals((object)ew[index1]))
                    continue;
                CorelationGetter.beforeMatch = eb.GetRange(0, index + index1);
                CorelationGetter.afterMatch = eb.GetRange(index + index1, eb.Count - index - index1);
                return false;
            }

            return true;
        }

        private static bool IsEx(List<Wall> walls, ISolidLocation ist)
        {
#if DEBUG
            
            var db = new ElementStorage(walls.ZeroElem());
            string sam = db.VRead(ist.InstanceId).Trim();
#else
            var sam = new ElementStorage(walls.ZeroElem()).VRead(ist.InstanceId)
                .Trim();
#endif
            if (sam.Trim() == "-1" || sam.Trim() == string.Empty)
                return false;
        
#if DEBUG
            
            var world = walls.ZeroElem().Document;
#else
            var world = walls.ZeroElem().Document;
#endif
            if (!IsEx(
                    new ElementStorage(sam.StringToElementId()
                            .ToElement(world).ToFamilyInstance()).VRead(SFN.FI.wallIds)
                        .ToListOfString(',')
                        .Select(v => v.Trim().StringToElementId()).ToList(),
                    walls.ToIds<Wall>().ToList<ElementId>()))
                return false;
            
            for (int value = 1; value < walls.Count; ++value)
            {
#if DEBUG
                var db1 = new ElementStorage(walls[value]);
                string sam1 = db1.VRead(ist.InstanceId).Trim();
#else
                var sam1 = new ElementStorage(walls[value]).VRead(ist.InstanceId)
                    .Trim();
#endif
                if (sam1 == string.Empty || sam1 == "-1")
                    return false;
                if (sam1 != sam)
                    return false;
            }

            return true;
        }

        private static bool IsNew(List<Wall> walls, ISolidLocation ist)
        {
            for (int value = 0; value < walls.Count; ++value)
            {
#if DEBUG
                var db2 = new ElementStorage(walls[value]);
                string sam = db2.VRead(ist.InstanceId).Trim();
#else
                var sam = new ElementStorage(walls[value]).VRead(ist.InstanceId)
                    .Trim();
#endif
                if (sam != string.Empty && sam != "-1")
                    return false;
            }

            return true;
        }

        private static bool IsEx(List<ElementId> twellsBefore, List<ElementId> newtwells)
        {
            if (twellsBefore.Count != newtwells.Count)
                return false;
            var hashSet = new HashSet<ElementId>((IEnumerable<ElementId>)twellsBefore);
            foreach (var elementId in newtwells)
            {
                if (!hashSet.Contains(elementId))
                    return false;
            }

            return true;
        }
    }
}
