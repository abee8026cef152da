/*
 * Supplies user-interface strings and the add-in icon. Initialize loads a MultiLan table from a
 * resources folder, found by walking up from the assembly's location. Translate2 asks that table
 * first and falls back to the built-in English dictionary, so texts still appear before Initialize
 * or when the table has no text for a key.
 */
using MultiLan;
using PlantingAreaSchedule.Entities.MultilangManagerNS;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Media;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class LocalizationManager
    : ITextTranslator
{
    /// <summary>
    /// Null until Initialize runs; Translate2 handles that with the null-conditional call.
    /// </summary>
    private MultiLan.MultiLan _multiLan;

    /// <summary>
    /// Fallback English texts; a key missing here, with no table text either, makes Translate2
    /// return an empty string.
    /// </summary>
    private readonly Dictionary<MultiLangKey, string> _translationBase = new Dictionary<MultiLangKey, string>{
        {MultiLangKey.Undefined, string.Empty},
        {MultiLangKey.BtnOk, "Ok"},
        {MultiLangKey.BtnCancel, "Cancel"},
        {MultiLangKey.MsgProjectIsNotSuitable, "Project information is not suitable for a schedule."},
        {MultiLangKey.LbTypeName, "Type Name:"},

        {MultiLangKey.LbPlantingArea, "Planting Area:"},
        {MultiLangKey.LbSpacing, "Spacing:"},

        {MultiLangKey.LbTotalPlantCount, "Total plant count:"},
        {MultiLangKey.LbPlantCount, "Plant count:"},
        {MultiLangKey.LbPlantMix, "Mix:"},
        {MultiLangKey.LbFamilyThumbnail, "Family Thumbnail:"},

        {MultiLangKey.TxtBlckDifferentCategories, "Different categories\n will be prioritized"},
        {MultiLangKey.LbYouCanCustomize, "You can customize parameters in csv files:\n%programdata\\AutodeskApps\\Refinement\\plantingconfig\\standardissettings.csv\npseudoissetting.csv"},
        {MultiLangKey.LbSchedulesWereCreatedForCategories, "Schedules were created for this categories:"},
        {MultiLangKey.LbSchedulesWereRebuilt, "Schedules were rebuilt for this categories:"},

        {MultiLangKey.CatFloors, "Floors"},
        {MultiLangKey.CatRoofs, "Roofs"},
        {MultiLangKey.CatToposolids, "Casual Planting"},

        {MultiLangKey.HdrMandatoryFields, "Mandatory Fields:"},
        {MultiLangKey.MsgNoSuitableElements, "No suitable elements to create a schedule"},

        {MultiLangKey.SchHdrType, "Type"},
        {MultiLangKey.SchHdrPlantingArea, "Planting Area"},
        {MultiLangKey.SchHdrSpacing, "Spacing"},
        {MultiLangKey.SchHdrMultiplier, "Multiplier"},
        {MultiLangKey.SchHdrPlantCount, "Count"},
        {MultiLangKey.SchHdrPlantMix, "Plant Mix"},
        {MultiLangKey.SchHdrThumbnail, "Thumbnail"},
        {MultiLangKey.SchHdrTotal, "Total"},

        {MultiLangKey.TransactionName, "Create/Update coordination schedules for planting areas"},

        {MultiLangKey.TxtBlckRecreateImages, "Do you want to recreate schedule images?"},
        {MultiLangKey.BtnRecreateImages, " Recreate \nall images"},
        {MultiLangKey.BtnPreserveCurrentImages, " Preserve current \n images"},
        {MultiLangKey.ChckBoxSaveChoice, " Save my choice for future"},

        {MultiLangKey.LbPlantMixName, "Plant Mix Name"},
        {MultiLangKey.Density, "Density"},

        {MultiLangKey.BaseScheduleName, "Planting Area Schedule"},

        {MultiLangKey.ItemizeEveryInstance, "Itemize every instance"},

        {MultiLangKey.GroupByMixName, "Group by Mix Name"},

        {MultiLangKey.HdrCalculateTotals, "Calculate Totals"},

        {MultiLangKey.RebuildCurrentSchedule, "Rebuild current schedule:"},
        {MultiLangKey.CreateNewSchedule, "Create new schedule:"},

        {MultiLangKey.RebuildOrCreateScheduleMainMessage, "Do you want to rebuild existing schedule"+System.Environment.NewLine+" or create new one?"}
    };

    public LocalizationManager()
    {
    }

    public void Initialize()
    {
        var myPath = GetAssemblyResourcesPath();
        _multiLan = new MultiLan.MultiLan(Path.Combine(myPath, "UIEnReference.tsv"));
    }

    public ImageSource GetAppIconImageSource()
    {
        try
        {
            // Any failure, from reading the configured icon to loading the bitmap, makes the
            // method return null instead of throwing.
            var uriSource = ResourceConfigurator.Icon.UriSource;

            var newImageSource = new System.Windows.Media.Imaging.BitmapImage();
            // BitmapImage accepts UriSource only between BeginInit and EndInit.
            newImageSource.BeginInit();
            newImageSource.UriSource = uriSource;
            newImageSource.EndInit();
            return newImageSource;
        }
        catch
        {
            return null;
        }
    }

    private string GetAssemblyResourcesPath()
    {
        var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // Climbs at most ten directory levels to find a folder named
        // PlantingAreaSchedule_2023Addin. For an assembly in
        // ...\PlantingAreaSchedule_2023Addin\bin\Debug, the first two passes step over Debug and
        // bin, and the third returns ...\PlantingAreaSchedule_2023Addin\Resources.
        for (var i = 0; i < 10; i++)
        {
            var pathTail = Path.GetFileName(assemblyPath);
            // An empty tail means the root was reached without a match.
            if (string.IsNullOrWhiteSpace(pathTail))
                return string.Empty;

            if (!pathTail.Equals("PlantingAreaSchedule_2023Addin"))
            {
                assemblyPath = Directory.GetParent(assemblyPath)?.FullName;
                if (string.IsNullOrWhiteSpace(assemblyPath))
                    return string.Empty;
                continue;
            }
            return Path.Combine(assemblyPath, "Resources");
        }
        return string.Empty;
    }

    public string Translate2(MultiLangKey multiLangKey)
    {
        // The enum name is the lookup key; a missing or whitespace-only text counts as no
        // translation.
        var studTrans = _multiLan?.Translate(multiLangKey.ToString());

        if (!string.IsNullOrWhiteSpace(studTrans))
            return studTrans;
        return GetTranslation(multiLangKey);
    }

    private string GetTranslation(MultiLangKey multiLangKey)
    {
        if (!_translationBase.ContainsKey(multiLangKey))
            return string.Empty;
        return _translationBase[multiLangKey];
    }

    public void ExportDefaultStrings()
    {
        var res = new StringBuilder();
        foreach (var kv in _translationBase)
            res.AppendLine(kv.Key.ToString() + "/t" + kv.Value);

        // A relative file name, so the file lands in the process's current directory and replaces
        // any earlier one; each line holds one entry's key name and value.
        File.WriteAllText("MuliLangKeyBase.txt", res.ToString());
    }
}
