/*
 * Holds a Revit element id and a temporary-folder path for a family as bindable values. Setting
 * either property raises PropertyChanged so bound views refresh, while both constructors assign
 * the fields directly without raising any event.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;

namespace ImportList.UI.Views.DataBaseView.ViewEntities;

public class EnvRecoveryStorage : INotifyPropertyChanged
{
    private ElementId parentSymbolId;
    private string familyTempDirPath;

    /// <summary>
    /// Both values start null, so readers must expect a null id and path until they are set.
    /// </summary>
    public EnvRecoveryStorage() 
    {
        this.parentSymbolId = null;
        this.familyTempDirPath = null;
    }

    public EnvRecoveryStorage(ElementId recoverySymbolId, string pathInTemp)
    {
        this.parentSymbolId = recoverySymbolId;
        this.familyTempDirPath = pathInTemp;
    }

    public ElementId SymbolIdForPreview
    {
        set
        {
            parentSymbolId = value;
            OnPropertyChanged(nameof(SymbolIdForPreview));
        }

        get => parentSymbolId;
    }

    public string PathForFamilyInTemp
    {
        set
        {
            familyTempDirPath = value;
            OnPropertyChanged(nameof(PathForFamilyInTemp));
        }

        get => familyTempDirPath;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
