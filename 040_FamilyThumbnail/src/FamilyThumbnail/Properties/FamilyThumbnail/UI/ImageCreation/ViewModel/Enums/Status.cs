/*
 * Two-value outcome flag, with Failed as the default zero value.
 */
namespace FamilyThumbnail.Properties.FamilyThumbnail.UI.ImageCreation.ViewModel.Enums
{
    public enum Status
    {
        Failed,
        Success
    }
}
