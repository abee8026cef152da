using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using PluginLib.Utils;

namespace FamilyThumbnail.UI.ImageCreation.ViewModel
{
    public class SharedFileReloader : IDisposable
    {
        public const string ImageParameterName = "ThumbnailPath";
        public const string ParameterGroupName = "CaltaVan";
        public const string SharedParametersFileName = "FamilyThumbnail.txt";
        public const string ParGuidSring = "39109be2-299e-4931-90d8-b4c4d09543e6";

        private static readonly string FileContent =
            "# This is a Revit shared parameter file.\n# Do not edit manually.\n*META	VERSION	MINVERSION\r\nMETA			2	1\r\n*GROUP	ID	NAME\r\nGROUP		1	CaltaVan\r\n*PARAM	GUID	NAME	DATATYPE	DATACATEGORY	GROUP	VISIBLE	DESCRIPTION	USERMODIFIABLE	HIDEWHENNOVALUE\r\nPARAM	39109be2-299e-4931-90d8-b4c4d09543e6	ThumbnailPath	TEXT		1	1	File path of family thumbnail image	1	0";

        private readonly Document _document;

        private readonly string _oldSpConfig;

        private InternalDefinition? _def;
        private ElementBinding? _elementBinding;

        public SharedFileReloader(Document document)
        {
            _document = document;

            var myFilename = GetLoaderFilename();

            if (!TryGetExistingParameter(document, out _))
            {
                _oldSpConfig = document.Application.SharedParametersFilename;
                document.Application.SharedParametersFilename = myFilename;
            }
        }

        public static Guid ParGuid => Guid.Parse(ParGuidSring);

        public void Dispose()
        {
            if (!string.IsNullOrEmpty(_oldSpConfig))
            {
                _document.Application.SharedParametersFilename = _oldSpConfig;
            }
        }

        private bool TryGetExistingParameter(Document doc, out Definition definition)
        {
            var bindings = doc.ParameterBindings;

            var iterator = bindings.ForwardIterator();

            while (iterator.MoveNext())
            {
                var key = iterator.Key;
                var value = iterator.Current;

                if (TryCheckIsMine(key, value))
                {
                    definition = key;
                    return true;
                }
            }

            definition = null;
            return false;
        }

        private bool TryCheckIsMine(Definition definition, object value)
        {
            if (definition is InternalDefinition id)
            {
                var element = _document.GetElement(id.Id) as SharedParameterElement;
                if (element is not null)
                {
                    if (element.GuidValue.Equals(ParGuid))
                    {
                        _def = id;
                        _elementBinding = value as ElementBinding;
                        return true;
                    }
                }
            }

            return false;
        }

        private static string GetSharedParametersPath()
        {
            var sharedParamsFilename = Ext.CombinePath(Path.GetTempPath(), SharedParametersFileName);
            return sharedParamsFilename;
        }

        private static string GetLoaderFilename()
        {
            var sharedParamsFilename = GetSharedParametersPath();


            if (!File.Exists(sharedParamsFilename))
            {
                using var file = new StreamWriter(sharedParamsFilename);
                file.Write(FileContent);
            }

            return sharedParamsFilename;
        }

        public (Definition? definition, bool insert) GetDefenition()
        {
            if (_def is not null)
            {
                return (_def, false);
            }

            var definitionFile = _document.Application.OpenSharedParameterFile();

            var definitionGroup = definitionFile.Groups.FirstOrDefault(c => c.Name == ParameterGroupName);

            if (definitionGroup is null)
            {
                return (null, true);
            }

            return (definitionGroup.Definitions.FirstOrDefault(c => c.Name == ImageParameterName), true);
        }

        public ElementBinding GetBinding()
        {
            if (_elementBinding is null)
            {
                var categories = GetCategorySet();

                var cs = categories;

                _elementBinding = _document.Application.Create.NewTypeBinding(cs);
            }
            else
            {
                UpdateExistedBinding(_elementBinding);
            }

            var binding = _elementBinding;
            return binding;
        }

        private void UpdateExistedBinding(ElementBinding eb)
        {
            var targetCategories = GetCategories();

            var categoriesToAdd = targetCategories
                .Where(c => !eb.Categories.Contains(c))
                .ToList();

            Log.Debug(
                $"Found all categories: {targetCategories.Count}; Category categories: {eb.Categories.Size}",
                string.Empty);

            Log.Debug(eb.Categories.CastToList<Category>()
                .Select(c => c.Name), string.Empty);
            Log.Debug(categoriesToAdd.Select(c => c.Name), string.Empty);


            categoriesToAdd.ForEach(c => eb.Categories.Insert(c));
        }

        private CategorySet GetCategorySet()
        {
            var tmpType = GetCategories();

            var cs = new CategorySet();

            tmpType.ForEach(c => cs.Insert(c));

            Log.Debug(tmpType, string.Empty);

            return cs;
        }

        private Category GetCategory(BuiltInCategory b)
        {
            try
            {
                return Category.GetCategory(_document, b);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private System.Collections.Generic.List<Category> GetCategories()
        {
            return Enum.GetValues(typeof(BuiltInCategory))
                .Cast<BuiltInCategory>()
                .Select(GetCategory)
                .Where(c => c != null)
                .Where(c => c.AllowsBoundParameters)
                .ToList();
        }
    }
}
