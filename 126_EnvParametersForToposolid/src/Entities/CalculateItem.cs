/*
 * Holds the data for one toposolid calculation: the new toposolid element, the parameters that
 * receive the net, fill and cut values and the error message, the computed numbers, error details,
 * a save-to-storage flag and a list of selected element ids. Every field is exposed through a
 * plain get/set property with no checks. The constructor sets only the elements and parameters
 * passed in and starts everything else at a neutral value.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace EnvParametersForToposolid.Entities
{
    public class CalculateItem
	{
		private Element _newTopo;
        private Element _existingTopo;
		private Parameter _netParameter;
		private Parameter _fillParameter;
		private Parameter _cutParameter;
		private Parameter _errorMessageParameter;
		/// <summary>
		/// Set only from the constructor argument or the property; this class does not read it
		/// itself.
		/// </summary>
		private bool _needToSaveToStorage;
		private double _netValue;
		private double _fillValue;
		private double _cutValue;
		private string _errorMessage;
		private string _errorDescription;
		/// <summary>
		/// Starts false and is not tied to ErrorMessage or ErrorDescription here, so callers must
		/// set the flag and the texts together.
		/// </summary>
		private bool _isError;
		private List<ElementId> _selectedElements;

      

        public Element NewTopo
		{
			get { return _newTopo; }
			set { _newTopo = value; }
		}


		public Parameter NetParameter
		{
			get { return _netParameter; }
			set { _netParameter = value; }
		}



		public Parameter FillParameter
		{
			get { return _fillParameter; }
			set { _fillParameter = value; }
		}



		public Parameter CutParameter
		{
			get { return _cutParameter; }
			set { _cutParameter = value; }
		}

		public Parameter ErrorMessageParameter
		{
			get { return _errorMessageParameter; }
			set { _errorMessageParameter = value; }
		}

		public bool NeedToSaveToStorage
		{
			get { return _needToSaveToStorage; }
			set { _needToSaveToStorage = value; }
		}

		public double NetValue
		{
			get { return _netValue; }
			set { _netValue = value; }
		}


		public double FillValue
		{
			get { return _fillValue; }
			set { _fillValue = value; }
		}


		public double CutValue
		{
			get { return _cutValue; }
			set { _cutValue = value; }
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
			set { _errorMessage = value; }
		}

		public string ErrorDescription
		{
			get { return _errorDescription; }
			set { _errorDescription = value; }
		}

		public bool IsError
		{
			get { return _isError; }
			set { _isError = value; }
		}

		/// <summary>
		/// Not a constructor argument, so it stays null until a caller assigns it.
		/// </summary>
		public Element ExistingTopo
        {
            get { return _existingTopo; }
            set { _existingTopo = value; }
        }

        public List<ElementId> SelectedElements
		{
			get { return _selectedElements; }
			set { _selectedElements = value; }
		}
     

		/// <summary>
		/// The three values start at 0, both error strings start empty rather than null, and
		/// ExistingTopo starts null.
		/// </summary>
		public CalculateItem(Element newTopo, Parameter netParameter, Parameter fillParameter,Parameter cutParameter, 
			Parameter errorMessageParameter, bool needToSaveToStorage, List<ElementId> selectedItems)
		{
			_errorMessageParameter = errorMessageParameter;
			_needToSaveToStorage = needToSaveToStorage;
			_errorMessage = string.Empty;
			_errorDescription = string.Empty;
			_netValue = 0;
			_netParameter = netParameter;
			_fillParameter = fillParameter;
			_isError = false;
			_fillValue = 0;
			_existingTopo = null;
			_newTopo = newTopo;
			_cutParameter = cutParameter;
			_cutValue = 0;
			// A null list becomes a new empty list, so SelectedElements is never null right after
			// construction. A non-null list is stored by reference, so later changes to the
			// caller's list show up here.
			if (selectedItems != null)
			{ 
				_selectedElements = selectedItems;
			}
			else
			{
				_selectedElements = new List<ElementId>();
			}
		}

    }
}
