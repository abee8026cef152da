// Stand-in for the host (Revit API): the types and parameters of a family document; values are stored per type.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FamilyManager
    {
        internal FamilyManager(Document document)
        {
            _document = document;
        }

        public FamilyParameter AddParameter(string parameterName, BuiltInParameterGroup parameterGroup, ParameterType parameterType, bool isInstance) =>
            AddParameter(parameterName, new ForgeTypeId(parameterGroup.ToString()), (Category)null, isInstance);

        public FamilyParameter AddParameter(string parameterName, ForgeTypeId groupTypeId, Category familyCategory, bool isInstance) =>
            AddParameter(parameterName, groupTypeId, (ForgeTypeId)null, isInstance);

        public FamilyParameter AddParameter(string parameterName, ForgeTypeId groupTypeId, ForgeTypeId specTypeId, bool isInstance)
        {
            RequireTransaction();
            if (get_Parameter(parameterName) != null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("A parameter named " + parameterName + " already exists.");
            var parameter = new FamilyParameter(parameterName, isInstance, new ElementId(-(_parameters.Count + 1)), groupTypeId, specTypeId);
            _parameters.Add(parameter);
            return parameter;
        }

        /// <summary>Ties an element's parameter in the family to a family parameter (recorded; the family drives it).</summary>
        public void AssociateElementParameterToFamilyParameter(Parameter elementParameter, FamilyParameter familyParameter)
        {
            RequireTransaction();
            if (elementParameter == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element parameter is null.");
            _associations[elementParameter] = familyParameter;
        }

        public FamilyType CurrentType
        {
            get => _currentType;
            set
            {
                RequireTransaction();
                _currentType = value;
            }
        }

        public void DeleteCurrentType()
        {
            RequireTransaction();
            if (_currentType == null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family has no current type.");
            _types.Remove(_currentType);
            _currentType = _types.FirstOrDefault();
        }

        public FamilyParameter GetAssociatedFamilyParameter(Parameter elementParameter) =>
            _associations.TryGetValue(elementParameter, out var familyParameter) ? familyParameter : null;

        public FamilyType NewType(string typeName)
        {
            RequireTransaction();
            if (_types.Any(t => t.Name == typeName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A type named " + typeName + " already exists.");
            var type = new FamilyType(typeName);
            if (_currentType != null)
                foreach (var pair in _currentType.Values)
                    type.Values[pair.Key] = pair.Value;
            _types.Add(type);
            _currentType = type;
            return type;
        }

        /// <summary>The family's parameters in the order they were added.</summary>
        public IList<FamilyParameter> GetParameters() => _parameters.ToList();

        public FamilyParameterSet Parameters { get { var set = new FamilyParameterSet(); set.AddRange(_parameters); return set; } }

        public void RemoveParameter(FamilyParameter familyParameter)
        {
            RequireTransaction();
            _parameters.Remove(familyParameter);
            foreach (var type in _types)
                type.Values.Remove(familyParameter.Definition.Name);
        }

        public void RenameCurrentType(string typeName)
        {
            RequireTransaction();
            if (_currentType == null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family has no current type.");
            if (_types.Any(t => t != _currentType && t.Name == typeName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A type named " + typeName + " already exists.");
            _currentType.Name = typeName;
        }

        public void Set(FamilyParameter familyParameter, double value) => Store(familyParameter, value);

        public void Set(FamilyParameter familyParameter, ElementId value) => Store(familyParameter, value);

        public void Set(FamilyParameter familyParameter, string value) => Store(familyParameter, value);

        /// <summary>Sets the formula that drives the parameter (null takes it off).</summary>
        public void SetFormula(FamilyParameter familyParameter, string formula)
        {
            RequireTransaction();
            familyParameter.Formula = formula;
        }

        public FamilyTypeSet Types => new FamilyTypeSet(_types);

        public FamilyParameter get_Parameter(BuiltInParameter parameterId) => _parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId);

        public FamilyParameter get_Parameter(string name) => _parameters.FirstOrDefault(p => p.Definition.Name == name);

        private void RequireTransaction()
        {
            if (!_document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family document is not in a transaction.");
        }

        private void Store(FamilyParameter familyParameter, object value)
        {
            RequireTransaction();
            if (_currentType == null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family has no current type.");
            _currentType.Values[familyParameter.Definition.Name] = value;
        }

        private readonly Dictionary<Parameter, FamilyParameter> _associations = new Dictionary<Parameter, FamilyParameter>();
        private FamilyType _currentType;
        private readonly Document _document;
        private readonly List<FamilyParameter> _parameters = new List<FamilyParameter>();
        private readonly List<FamilyType> _types = new List<FamilyType>();
    }
}
