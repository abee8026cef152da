/*
 * Set takes a MainViewModel; the remaining calls place upper and lower UserControls, switch
 * enabled flags, change the MainMode, close the view, and read or write the current TopoElemType.
 */
using System;
using System.Windows.Controls;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.SoundsManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.ViewModel;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS
{
    internal interface IMainViewModelManager
    {
        void Set(MainViewModel mainViewModel);
        void SetUpperControl(UserControl control);
        void SetDownControl(UserControl control);
        /// <summary>
        /// SetIsFinishEnabled is the only enabled flag here with a matching getter,
        /// GetIsFinishEnabled.
        /// </summary>
        void SetIsFinishEnabled(Boolean value);
        Boolean IsAboveView();
        void UnsetAllButtons();
        void CloseView();
        void SetViewEnabled(Boolean isEnabled);
        void SetAreMainPropertiesEnabled(Boolean value);
        /// <summary>
        /// Both this and SetCurrentTopoElementType take a TopoElemType, but only the current type
        /// has a getter.
        /// </summary>
        void SetInitialTypeElementCreation(TopoElemType topoElemType);
        TopoElemType GetCurrentTopoElementType();
        void SetCurrentTopoElementType(TopoElemType type);
        void SetIsResetSketchEnabled(Boolean value);
        void SetIsMainPanelEnabled(Boolean value);
        Boolean GetIsFinishEnabled();
        void SetIsTypeSwitchToggleEnabled(Boolean value);
        void ChangeMainMode(MainMode mainMode);
    }
}
