/*
 * A bindable view model for one Revit family type, built from a FamilySymbol. The constructor
 * takes the symbol's document, element id and name, and builds an EnvPlantingFamily from the same
 * symbol for family-level name and preview. The parameter view, the two parameter selections and
 * the recovery storage start empty and are left for other code to assign. All setters raise
 * PropertyChanged except the one for Doc.
 */
using Autodesk.Revit.DB;
using ImportList.WorkerClasses;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ImportList.UI.Converters;
using ImportList.UI.Views.TreeList;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    public class EnvPlantingFamilySymbol : INotifyPropertyChanged
    {
        public EnvPlantingFamilySymbol(FamilySymbol revitSymbol)
        {
            _Doc = revitSymbol.Document;
            // The Revit ElementId is kept rather than the FamilySymbol itself, so the element is
            // reached through Doc and Id.
            _Id = revitSymbol.Id;
            _Name = revitSymbol.Name;
            // Each type builds its own EnvPlantingFamily, so types of one family hold separate
            // objects that share an equal Id.
            _PlantingFamily = new EnvPlantingFamily(revitSymbol);
            // RecoveryStorage stays null until it is assigned through the property.
            _RecoveryStorage = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        ElementId _Id;

        public ElementId Id
        {
            get { return _Id; }
            set 
            { 
                _Id = value;
                RaisePropertyChanged("Id");
            }
        }

        string _Name;

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                RaisePropertyChanged("Name");
            }
        }

        EnvPlantingFamily _PlantingFamily;
        public EnvPlantingFamily PlantingFamily
        {
            get { return _PlantingFamily; }
            set { 
                _PlantingFamily = value;
                RaisePropertyChanged("PlantingFamily");
            }
        }

        ListCollectionView _Parameters;
        /// <summary>
        /// Parameters is null until assigned; bindings to it show nothing before then.
        /// </summary>
        public ListCollectionView Parameters
        {
            get { return _Parameters; }
            set { _Parameters = value;
                RaisePropertyChanged("Parameters");
            }
        }

        EnvPlantingParameter _SelectedParameter;

        /// <summary>
        /// SelectedParameter and SelectedImageParameter are separate selections and can name
        /// different parameters or the same one.
        /// </summary>
        public EnvPlantingParameter SelectedParameter
        {
            get { return _SelectedParameter; }
            set { _SelectedParameter = value;
                RaisePropertyChanged("SelectedParameter");
            }
        }

        EnvRecoveryStorage _RecoveryStorage;

        public EnvRecoveryStorage RecoveryStorage
        {
            get { return _RecoveryStorage; }
            set 
            { 
                _RecoveryStorage = value;
                RaisePropertyChanged("RecoveryStorage");
            }
        }


        EnvPlantingParameter _SelectedImageParameter;
        public EnvPlantingParameter SelectedImageParameter
        {
            get { return _SelectedImageParameter; }
            set { _SelectedImageParameter = value;
                RaisePropertyChanged("SelectedImageParameter");
            }
        }

        Document _Doc;

        /// <summary>
        /// Doc raises no notification when replaced.
        /// </summary>
        public Document Doc
        {
            get { return _Doc; }
            set { _Doc = value; }
        }



        private void RaisePropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
