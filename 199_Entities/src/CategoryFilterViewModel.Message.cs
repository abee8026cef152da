using System.ComponentModel;
using System.Runtime.CompilerServices;
using PlantingAreaSchedule.Entities.MultilangManagerNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// The other half of the final message's view model: the text for the run's mode, and OK closing
/// the dialog.
/// </summary>
internal sealed partial class CategoryFilterViewModel
{
    public CategoryFilterViewModel(ScheduleMode messageType)
    {
        var key = messageType == ScheduleMode.RebuildCurrent ? MultiLangKey.LbSchedulesWereRebuilt : MultiLangKey.LbSchedulesWereCreatedForCategories;
        CategoriesText = ServiceLocator.GetService<ITextTranslator>().Translate2(key);
    }

    private void OnOk(ICommandRunner window)
    {
        window?.Close();
    }

    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
