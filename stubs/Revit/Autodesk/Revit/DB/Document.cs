// Stand-in for the host (Revit API): a document that holds its elements in memory; ids are handed out in order.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public class Document : IDisposable
    {
        private readonly SortedDictionary<long, Element> _elements = new SortedDictionary<long, Element>();
        private BindingMap _bindings;
        private FamilyManager _familyManager;
        private long _nextId = 1;
        private readonly Dictionary<Face, ElementId> _unpaintedMaterials = new Dictionary<Face, ElementId>();
        private Settings _settings;

        public Document() : this(new Application()) { }

        public Document(Application application)
        {
            Application = application;
        }

        public void AcquireCoordinates(ElementId linkInstanceId)
        {
            if (!IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has no open transaction.");
            if (!(GetElement(linkInstanceId) is RevitLinkInstance || GetElement(linkInstanceId) is ImportInstance))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a linked model.");
        }

        /// <summary>The location in use; a document starts with one, named Internal.</summary>
        public ProjectLocation ActiveProjectLocation
        {
            get => _activeProjectLocation ?? (_activeProjectLocation = AddElement(new ProjectLocation { Name = "Internal" }));
            set => _activeProjectLocation = value;
        }

        private ProjectLocation _activeProjectLocation;

        public View ActiveView { get; set; }

        /// <summary>Stand-in only: puts an element into the document and hands it the next id, as the host's Create methods do.</summary>
        public T AddElement<T>(T element) where T : Element
        {
            if (element.Document == this)
                return element;
            element.Document = this;
            element.Id = new ElementId(_nextId++);
            _elements[element.Id.Value] = element;
            return element;
        }

        public Application Application { get; }

        public bool Close() => Close(true);

        public bool Close(bool saveModified)
        {
            IsClosed = true;
            return true;
        }

        /// <summary>The detail curves become model curves of the same geometry, on the view's sketch plane (the curves keep their place).</summary>
        public ModelCurveArray ConvertDetailToModelCurves(View view, DetailCurveArray detailCurves)
        {
            var result = new ModelCurveArray();
            foreach (DetailCurve detailCurve in detailCurves)
            {
                Delete(detailCurve.Id);
                result.Append(AddElement(new ModelCurve { GeometryCurve = detailCurve.GeometryCurve, Location = new LocationCurve(detailCurve.GeometryCurve) }));
            }
            return result;
        }

        /// <summary>The forms become one combination that holds them as its members.</summary>
        public GeomCombination CombineElements(CombinableElementArray members)
        {
            var combination = new GeomCombination();
            foreach (CombinableElement member in members)
                combination.AllMembers.Append(member);
            return AddElement(combination);
        }

        /// <summary>The model curves become symbolic curves of the same geometry (the curves keep their place).</summary>
        public SymbolicCurveArray ConvertModelToSymbolicCurves(View view, ModelCurveArray modelCurves)
        {
            var result = new SymbolicCurveArray();
            foreach (var modelCurve in modelCurves)
            {
                Delete(modelCurve.Id);
                result.Append(AddElement(new SymbolicCurve { GeometryCurve = modelCurve.GeometryCurve, Location = new LocationCurve(modelCurve.GeometryCurve) }));
            }
            return result;
        }

        private DocumentPreviewSettings _previewSettings;

        public DocumentPreviewSettings GetDocumentPreviewSettings() => _previewSettings ?? (_previewSettings = new DocumentPreviewSettings());

        /// <summary>The creation methods of the document.</summary>
        public DetailCurveArray ConvertModelToDetailCurves(View view, ModelCurveArray modelCurves)
        {
            var result = new DetailCurveArray();
            foreach (var modelCurve in modelCurves)
            {
                Delete(modelCurve.Id);
                result.Append(AddElement(new DetailCurve { GeometryCurve = modelCurve.GeometryCurve, OwnerView = view, Location = new LocationCurve(modelCurve.GeometryCurve) }));
            }
            return result;
        }

        public Autodesk.Revit.Creation.Document Create => new Autodesk.Revit.Creation.Document(this);

        /// <summary>Writes one picture to the options' file path (a PNG of the pixel size; the stand-in draws no model in it).</summary>
        public void ExportImage(ImageExportOptions options)
        {
            var path = options.FilePath.EndsWith(".png", System.StringComparison.OrdinalIgnoreCase) ? options.FilePath : options.FilePath + ".png";
            using (var bitmap = new System.Drawing.Bitmap(options.PixelSize, options.PixelSize))
            using (var stream = new System.IO.MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                System.IO.File.WriteAllBytes(path, stream.ToArray());
            }
        }

        /// <summary>
        /// Writes one DXF file (folder, name) of the curve elements that the views own, or of all model curves for a
        /// view that owns none: each curve as LINE entities of its tessellation, in feet. False when a view id names no view.
        /// </summary>
        public bool Export(string folder, string name, ICollection<ElementId> views, DXFExportOptions options)
        {
            var text = new System.Text.StringBuilder("0\nSECTION\n2\nENTITIES\n");
            foreach (var viewId in views)
            {
                if (!(GetElement(viewId) is View))
                    return false;
                var curves = _elements.Values.OfType<CurveElement>().Where(c => c.GeometryCurve != null).ToList();
                var owned = curves.Where(c => c.OwnerViewId == viewId).ToList();
                foreach (var curve in owned.Any() ? owned : curves.Where(c => !c.ViewSpecific).ToList())
                {
                    var points = curve.GeometryCurve.Tessellate();
                    for (var i = 0; i + 1 < points.Count; i++)
                        text.Append(System.FormattableString.Invariant(
                            $"0\nLINE\n8\n0\n10\n{points[i].X}\n20\n{points[i].Y}\n30\n{points[i].Z}\n11\n{points[i + 1].X}\n21\n{points[i + 1].Y}\n31\n{points[i + 1].Z}\n"));
                }
            }
            text.Append("0\nENDSEC\n0\nEOF\n");
            var path = System.IO.Path.Combine(folder, name.EndsWith(".dxf", System.StringComparison.OrdinalIgnoreCase) ? name : name + ".dxf");
            System.IO.File.WriteAllText(path, text.ToString());
            return true;
        }

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            var deleted = new List<ElementId>();
            if (_elements.TryGetValue(elementId.Value, out var element))
            {
                _elements.Remove(elementId.Value);
                element.Document = null;
                deleted.Add(elementId);
                foreach (var entity in _elements.Values.SelectMany(e => e.Entities))
                    entity.ForgetElement(elementId);
            }
            return deleted;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds) => elementIds.ToList().SelectMany(Delete).ToList();

        public void Dispose() { }
        public Document EditFamily(Family loadedFamily)
        {
            if (IsFamilyDocument && OwnerFamily == null || loadedFamily.Document != this)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The family is not loaded in this document.");
            loadedFamily.FamilyDocument.IsClosed = false;
            return loadedFamily.FamilyDocument;
        }

        /// <summary>Stand-in only: every element the document holds, in id order.</summary>
        public IEnumerable<Element> Elements => _elements.Values;

        /// <summary>Takes the schema's entities off every element and erases the schema from the session.</summary>
        public void EraseSchemaAndAllEntities(ExtensibleStorage.Schema schema)
        {
            foreach (var element in _elements.Values)
                element.DeleteEntity(schema);
            ExtensibleStorage.Schema.Erase(schema);
        }

        public Autodesk.Revit.Creation.FamilyItemFactory FamilyCreate => IsFamilyDocument ? new Autodesk.Revit.Creation.FamilyItemFactory(this) : null;

        public FamilyManager FamilyManager => IsFamilyDocument ? _familyManager ?? (_familyManager = new FamilyManager(this)) : null;

        private readonly Dictionary<ElementTypeGroup, ElementId> _defaultTypeIds = new Dictionary<ElementTypeGroup, ElementId>();

        /// <summary>The default type of the group: the one set with SetDefaultElementTypeId, else none.</summary>
        /// <summary>The default family type of a category: its first family type in the document (invalid when it has none).</summary>
        public ElementId GetDefaultFamilyTypeId(ElementId familyCategoryId) =>
            _elements.Values.OfType<FamilySymbol>().FirstOrDefault(s => s.Category != null && s.Category.Id.Equals(familyCategoryId))?.Id ?? ElementId.InvalidElementId;

        public ElementId GetDefaultElementTypeId(ElementTypeGroup defaultTypeId) => _defaultTypeIds.TryGetValue(defaultTypeId, out var id) ? id : ElementId.InvalidElementId;

        public Element GetElement(ElementId id) => id != null && _elements.TryGetValue(id.Value, out var element) ? element : null;

        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        public Element GetElement(string uniqueId) => _elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);

        private Units _units = new Units();

        /// <summary>The material painted on the face of the element (invalid when it is not painted).</summary>
        public ElementId GetPaintedMaterial(ElementId elementId, Face face) => PaintedFaces.TryGetValue(face, out var materialId) ? materialId : ElementId.InvalidElementId;

        /// <summary>The worksets of a workshared document; null for one that is not.</summary>
        public WorksetTable GetWorksetTable() => IsWorkshared ? new WorksetTable(this) : null;

        public Units GetUnits() => _units;

        /// <summary>Imports a 3DM file into the view as an import instance named after the file; the stand-in reads no 3DM geometry, so the instance holds none.</summary>
        public ElementId Import(string file, ImportOptions3DM options, View pDBView)
        {
            if (!System.IO.File.Exists(file))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The file " + file + " does not exist.");
            return AddElement(new ImportInstance { Name = System.IO.Path.GetFileName(file) }).Id;
        }

        public bool IsClosed { get; private set; }

        public bool IsFamilyDocument { get; set; }

        public bool IsLinked { get; set; }

        public bool IsModifiable => OpenTransaction != null;

        public bool IsModified { get; internal set; }

        /// <summary>Whether the face of the element was painted (and the paint not removed).</summary>
        public bool IsPainted(ElementId elementId, Face face) => PaintedFaces.ContainsKey(face);

        public bool IsReadOnly { get; set; }

        public bool IsValidObject => !IsClosed;

        public bool IsWorkshared { get; set; }

        /// <summary>Loads this family document into the target: a family of the owner family's name, one symbol per type, each symbol holding its type's values as parameters. An existing family of that name is kept unless the options answer to overwrite it.</summary>
        public Family LoadFamily(Document targetDocument, IFamilyLoadOptions familyLoadOptions)
        {
            if (!IsFamilyDocument)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("This document is not a family document.");
            if (targetDocument == null || targetDocument == this || targetDocument.IsReadOnly)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The target document can't take the family.");
            string name = string.IsNullOrEmpty(OwnerFamily?.Name) ? Title : OwnerFamily.Name;
            var family = targetDocument.Elements.OfType<Family>().FirstOrDefault(f => f.Name == name);
            if (family != null && (familyLoadOptions == null || !familyLoadOptions.OnFamilyFound(true, out _)))
                return family;
            family = family ?? targetDocument.AddElement(new Family { Name = name, FamilyCategory = OwnerFamily?.FamilyCategory });
            family.FamilyDocument = this;
            var types = FamilyManager.Types.ToList();
            foreach (var type in types.Count == 0 ? new List<FamilyType> { new FamilyType(name) } : types)
            {
                var symbol = targetDocument.Elements.OfType<FamilySymbol>().FirstOrDefault(s => s.Family == family && s.Name == type.Name)
                    ?? targetDocument.AddElement(new FamilySymbol { Name = type.Name, Family = family, Category = family.FamilyCategory });
                foreach (var value in type.Values)
                {
                    var parameter = symbol.LookupParameter(value.Key);
                    if (parameter == null)
                        parameter = symbol.AddParameter(new Parameter(new InternalDefinition(value.Key), value.Value is ElementId ? StorageType.ElementId : StorageType.String));
                    if (value.Value is ElementId id) parameter.Set(id); else parameter.Set(value.Value?.ToString());
                }
            }
            targetDocument.IsModified = true;
            return family;
        }

        public Family LoadFamily(Document targetDocument) => LoadFamily(targetDocument, null);

        public bool LoadFamily(string filename) => LoadFamily(filename, out _);

        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            if (!IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            if (!System.IO.File.Exists(filename))
                return false;
            family = AddElement(new Family { Name = System.IO.Path.GetFileNameWithoutExtension(filename) });
            return true;
        }

        /// <summary>Loads the family file; a family of that name already loaded is taken again only when the options answer to overwrite it.</summary>
        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            if (!IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            family = Elements.OfType<Family>().FirstOrDefault(f => f.Name == System.IO.Path.GetFileNameWithoutExtension(filename));
            if (family == null || !System.IO.File.Exists(filename))
                return LoadFamily(filename, out family);
            return familyLoadOptions != null && familyLoadOptions.OnFamilyFound(true, out _);
        }

        /// <summary>Loads one type of a family file: the family (as LoadFamily) with a symbol of that name; false, and no symbol, when the file is not there.</summary>
        public bool LoadFamilySymbol(string filename, string symbolName, IFamilyLoadOptions familyLoadOptions, out FamilySymbol symbol)
        {
            symbol = null;
            if (!LoadFamily(filename, familyLoadOptions, out Family family) || family == null)
                return false;
            symbol = Elements.OfType<FamilySymbol>().FirstOrDefault(s => s.Family == family && s.Name == symbolName)
                ?? AddElement(new FamilySymbol { Name = symbolName, Family = family, Category = family.FamilyCategory });
            return true;
        }
        internal Transaction OpenTransaction { get; set; }

        public Family OwnerFamily { get; set; }

        public BindingMap ParameterBindings => _bindings ?? (_bindings = new BindingMap(this));
        /// <summary>Stand-in only: the worksets of a workshared document.</summary>
        internal List<Workset> Worksets { get; } = new List<Workset>();

        public string PathName { get; set; } = string.Empty;

        /// <summary>The failures posted in the open transaction, handled when it commits.</summary>
        internal List<FailureMessage> PendingFailures { get; } = new List<FailureMessage>();

        public PhaseArray Phases
        {
            get
            {
                var phases = new PhaseArray();
                phases.AddRange(_elements.Values.OfType<Phase>());
                return phases;
            }
        }

        /// <summary>Paints the face of the element with the material (kept in PaintedFaces): the face then reports it as its material.</summary>
        public void Paint(ElementId elementId, Face face, ElementId materialId)
        {
            if (!PaintedFaces.ContainsKey(face))
                _unpaintedMaterials[face] = face.MaterialElementId;
            PaintedFaces[face] = materialId;
            face.MaterialElementId = materialId;
        }

        /// <summary>Stand-in only: the material painted on each face.</summary>
        internal Dictionary<Face, ElementId> PaintedFaces { get; } = new Dictionary<Face, ElementId>();

        public void PostFailure(FailureMessage failure)
        {
            if (OpenTransaction == null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Failures are posted only in an open transaction.");
            if (FailureDefinition.Find(failure.FailureDefinitionId) == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The failure definition is not registered.");
            PendingFailures.Add(failure);
            PostedFailures.Add(failure);
        }

        /// <summary>Stand-in only: the failures posted to the document, in the order posted.</summary>
        public List<FailureMessage> PostedFailures { get; } = new List<FailureMessage>();

        public ProjectLocationSet ProjectLocations
        {
            get
            {
                var active = ActiveProjectLocation;
                return new ProjectLocationSet(_elements.Values.OfType<ProjectLocation>());
            }
        }

        /// <summary>The system of measurement the document displays; metric unless set.</summary>
        public DisplayUnit DisplayUnitSystem { get; set; } = DisplayUnit.METRIC;

        public ProjectInfo ProjectInformation => _elements.Values.OfType<ProjectInfo>().FirstOrDefault() ?? AddElement(new ProjectInfo());

        public void Regenerate() { }

        /// <summary>Takes the paint off the face of the element: it reports its own material again.</summary>
        public void RemovePaint(ElementId elementId, Face face)
        {
            if (PaintedFaces.Remove(face))
                face.MaterialElementId = _unpaintedMaterials[face];
        }

        internal void Restore(IDictionary<long, Element> snapshot)
        {
            foreach (var element in _elements.Values.Where(e => !snapshot.ContainsKey(e.Id.Value)))
                element.Document = null;
            _elements.Clear();
            foreach (var pair in snapshot)
            {
                pair.Value.Document = this;
                _elements[pair.Key] = pair.Value;
            }
        }

        /// <summary>Stand-in only: the ids the user has selected in the document.</summary>
        internal List<ElementId> SelectedIds { get; set; } = new List<ElementId>();

        /// <summary>Stand-in only: the points a test has the user pick, in order; with none left a pick is cancelled as by Esc.</summary>
        public Queue<XYZ> PickedPoints { get; } = new Queue<XYZ>();

        /// <summary>Saves the document to its file; one never saved has no file to save to.</summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(PathName))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document has never been saved.");
            SaveAs(PathName, new SaveAsOptions { OverwriteExistingFile = true });
        }

        public void SaveAs(string filepath) => SaveAs(filepath, new SaveAsOptions());

        /// <summary>Writes the document's title into the file (the stand-in's whole file format), then the document, and a family document's family, carry that path and file name.</summary>
        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (System.IO.File.Exists(filepath) && !options.OverwriteExistingFile)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The file " + filepath + " already exists.");
            Title = System.IO.Path.GetFileNameWithoutExtension(filepath);
            if (OwnerFamily != null)
                OwnerFamily.Name = Title;
            System.IO.File.WriteAllText(filepath, Title);
            PathName = filepath;
            IsModified = false;
        }

        public void SetDefaultElementTypeId(ElementTypeGroup defaultTypeId, ElementId typeId) => _defaultTypeIds[defaultTypeId] = typeId;

        /// <summary>Replaces the project's units; only inside a transaction (rolling it back does not bring the old ones back here).</summary>
        public void SetUnits(Units units)
        {
            if (!IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            _units = units ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException("units");
        }

        public Settings Settings => _settings ?? (_settings = new Settings(this));

        public SiteLocation SiteLocation => _elements.Values.OfType<SiteLocation>().FirstOrDefault() ?? AddElement(new SiteLocation());

        internal IDictionary<long, Element> Snapshot() => new Dictionary<long, Element>(_elements);

        public string Title { get; set; } = "Project1";
    }
}
