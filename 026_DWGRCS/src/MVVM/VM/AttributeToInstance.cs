/*
 * View-model row that pairs an attribute, with its name and type, with a value name and a chosen
 * family parameter for display in a combobox. Only InstancesParameters and SelectedParameter raise
 * PropertyChanged. The plain auto-properties change without notifying bound controls.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using DWGR;
using DWGRCS.Annotations;

namespace DWGRCS.MVVM.VM;

public class AttributeToInstance:System.ComponentModel.INotifyPropertyChanged
{
    public string AttributeName { get; set; } //имя атрибута
    public AttrTypes Type { get; set; } //тип атрибута
    public string InstanceName { get; set; } //имя значения параметра масштабируемой семейной группы
    public bool IsMarkSelected { get; set; }
    
    #region Параметры семейства


    
    private ObservableCollection<InstanceProperty> _instancesParameters; //список параметров масштабируемой семейной группы
    public ObservableCollection<InstanceProperty> InstancesParameters
    {
        get
        {
            return _instancesParameters;
        }
        set
        {
            // A null assignment is ignored and keeps the previous list, so the collection can be
            // replaced but never cleared this way.
            if (value != null)
            {
                this._instancesParameters = value;
                this.OnPropertyChanged();
            }
        }
    }
    
    private InstanceProperty _selectedParameter; //Выбранный параметр. Благодаря этому элементу осуществляется работа с combobox
    public InstanceProperty SelectedParameter
    {
        get
        {
            return _selectedParameter;
        }
        set
        {
            // Null is ignored here too. If the combobox clears its selection, the last chosen
            // parameter stays in place and no notification is raised.
            if (value != null)
            {
                this._selectedParameter = value;
                this.OnPropertyChanged();
            }
        }
    }

    
    #endregion
    

    /// <summary>
    /// IsMarkSelected starts false, and both parameter properties stay null until they are
    /// assigned.
    /// </summary>
    public AttributeToInstance(string attributeName, string instanceName, AttrTypes type)
    {
        AttributeName = attributeName;
        InstanceName = instanceName;
        Type = type;
    }
    
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters call this with no
    /// argument; the null-conditional call skips raising when nothing is subscribed.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        this.PropertyChanged?.Invoke(this,
            new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}
