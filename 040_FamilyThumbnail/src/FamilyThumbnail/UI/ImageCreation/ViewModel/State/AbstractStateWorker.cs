/*
 * Base for the state loader and saver, holding the state to write, which is null when loading, and
 * the storage name, field name and schema GUID they share.
 */
using System;
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel.State
{
    public abstract class AbstractStateWorker
    {
        protected readonly ImageCreatorState? State;
        protected string StorageName = "DWImageCreatorState";
        protected string FieldName = "StateData";
        protected Guid StorageGuid = Guid.Parse("b0a69c00-3d8b-44cd-b243-3cdf2a2a487b");

        protected AbstractStateWorker(ImageCreatorState? state)
        {
            State = state;
        }
    }
}
