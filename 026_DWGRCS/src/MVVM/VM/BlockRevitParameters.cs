/*
 * Holds one block's data for matching it to Revit: the block name, a cleaned type name, a type
 * value, a BlockType, a list of Revit Parameter objects and a list of string values. Only the type
 * name is processed. Everything else is plain settable state that raises no PropertyChanged when
 * set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.Revit.DB;
using DWGRCS.Annotations;
using DWGRCS.MVVM.VM.Parmeters;

namespace DWGRCS.MVVM.VM;

public class BlockRevitParameters : INotifyPropertyChanged
{
    public BlockRevitParameters(string _blockName, string _typeName)
    {
        BlockName = _blockName;
        // TypeName is _typeName with every occurrence of each of the twelve A_0 strings removed,
        // in the order written. An earlier removal can join text into a new match for a later
        // call. A null _typeName throws NullReferenceException at the first Replace.
        TypeName =
         _typeName
         .Replace(A_0.D(), string.Empty)
         .Replace(A_0.L(), string.Empty)
         .Replace(A_0.H(), string.Empty)
         .Replace(A_0.P(), string.Empty)
         .Replace(A_0.T(), string.Empty)
         .Replace(A_0.X(), string.Empty)
         .Replace(A_0.B(), string.Empty)
         .Replace(A_0.Z(), string.Empty)
         .Replace(A_0.V(), string.Empty)
         .Replace(A_0.F(), string.Empty)
         .Replace(A_0.N(), string.Empty)
         .Replace(A_0.J(), string.Empty);
    }
    public string BlockName { get; set; }
    public string TypeName { get; set; }
    public string TypeValue { get; set; }
    public BlockType BlockType { get; set; }
    public List<Parameter> RevitParameters { get; set; }
    public List<string> ParamValues { get; set; }

    /// <summary>
    /// Событие вызываемое при изменении свойств
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// Вызов события для списка свойств объекта
    /// </summary>
    /// <param name="propertyName">Название свойств</param>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged(
        [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
