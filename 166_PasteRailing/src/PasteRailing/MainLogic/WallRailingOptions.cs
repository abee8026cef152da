/*
 * Carries the railing settings between the dialog, the builder and storage: two offsets, the join
 * and delete flags, the chosen railing type by UniqueId, and the target document.
 */
using System;
using Autodesk.Revit.DB;
using PasteRailing.Storages;

namespace PasteRailing.MainLogic
{
    public class WallRailingOptions
    {
        /// <summary>
        /// Takes the document's default stairs railing type, so the options start with a type id
        /// that exists in the document.
        /// </summary>
        public WallRailingOptions(Document document)
        {
            Document = document;
            RailingTypeUniqueId = document.GetElement(document.GetDefaultElementTypeId(ElementTypeGroup.StairsRailingType)).UniqueId;
        }

        /// <summary>
        /// Leaves Document and RailingTypeUniqueId unset. The caller assigns them, as the dialog
        /// does in an object initializer.
        /// </summary>
        public WallRailingOptions(double offsetPath, double offsetEnd, bool joinRailing, bool deleteExisting = false)
        {
            DeleteExisting = deleteExisting;
            OffsetPath = offsetPath;
            OffsetEnd = offsetEnd;
            JoinRailing = joinRailing;
        }

        public Document Document;

        public double OffsetPath = 0;
        public double OffsetEnd = 0;
        
        public string RailingTypeUniqueId;

        public bool JoinRailing = false;

        public bool DeleteExisting { get; set; } = false;

        public CreationOption CreationOption;

        /// <summary>
        /// Compares the offsets within 0.00001, plus the join flag and the type id. DeleteExisting,
        /// CreationOption and Document are not compared. Example: offsets of 0.5 and 0.500004 count
        /// as equal.
        /// </summary>
        public bool Equal(WallRailingOptions options)
        {
            bool notEquals = Math.Abs(OffsetPath - options.OffsetPath) < 0.00001
                && Math.Abs(OffsetEnd - options.OffsetEnd) < 0.00001
                && JoinRailing == options.JoinRailing
                && RailingTypeUniqueId.Equals(options.RailingTypeUniqueId);
            return notEquals;
        }

        /// <summary>
        /// The defaults are zero offsets, no joining, and deleting existing railings switched on.
        /// </summary>
        public static WallRailingOptions CreateDefault(Document doc)
        {
            var options = new WallRailingOptions(doc)
            {
                JoinRailing = false,
                DeleteExisting = true,
                OffsetEnd = 0,
                OffsetPath = 0
            };
            return options;
        }
    }
}
