using System;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.Enums
{
    /// <summary>
    /// This enum is used to replace the Nullable ViewDetailLevel enum
    /// when a ViewFamily Template has various detail levels.
    /// </summary>
    public enum ViewDetailLevelX
    {
        /// <summary>
        /// Undefined marks the absence of a value.
        /// </summary>
        Undefined,
        Coarse,
        Medium,
        Fine,
        Various,
        ByType,
        ByFamily
    }
}
