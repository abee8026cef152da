// Stand-in for the host (Revit API): an assembly of member elements, in the Assemblies category, drawn as its members; its name is its type's.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class AssemblyInstance : Element
    {
        private readonly List<ElementId> _memberIds = new List<ElementId>();

        /// <summary>Makes the elements members too.</summary>
        public void AddMemberIds(ICollection<ElementId> memberIds)
        {
            foreach (var id in memberIds.Where(id => !_memberIds.Contains(id)))
            {
                _memberIds.Add(id);
                Document.GetElement(id).AssemblyInstanceId = Id;
            }
        }

        /// <summary>Whether the elements can form (or join) the assembly: elements of the document, no types, in no other assembly.</summary>
        public static bool AreElementsValidForAssembly(Document document, ICollection<ElementId> elementIds, ElementId assemblyInstanceId) =>
            elementIds.Count > 0 && elementIds.Select(document.GetElement).All(e => e != null && !(e is ElementType)
                && (e.AssemblyInstanceId == ElementId.InvalidElementId || e.AssemblyInstanceId == assemblyInstanceId));

        public string AssemblyTypeName { get; set; }

        /// <summary>Stand-in only: an assembly is drawn as its members.</summary>
        internal override IEnumerable<GeometryObject> BuildGeometry() =>
            GetMemberIds().SelectMany(id => Document.GetElement(id).get_Geometry(new Options())).ToList();

        /// <summary>Creates the assembly of the members (their document must be in a transaction); the members know their assembly, and the type is named after the naming category, numbered in the document.</summary>
        public static AssemblyInstance Create(Document document, ICollection<ElementId> assemblyMemberIds, ElementId namingCategoryId)
        {
            if (!document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            if (assemblyMemberIds == null || assemblyMemberIds.Count == 0 || assemblyMemberIds.Any(id => document.GetElement(id) == null))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The members are not elements of the document.");
            var naming = document.Settings.Categories.Cast<Category>().FirstOrDefault(c => c.Id == namingCategoryId);
            int number = document.Elements.OfType<AssemblyInstance>().Count() + 1;
            var assembly = new AssemblyInstance
            {
                Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Assemblies),
                NamingCategoryId = namingCategoryId,
                AssemblyTypeName = (naming?.Name ?? "Assembly") + " " + number
            };
            assembly._memberIds.AddRange(assemblyMemberIds);
            document.AddElement(assembly);
            foreach (var id in assemblyMemberIds)
                document.GetElement(id).AssemblyInstanceId = assembly.Id;
            return assembly;
        }

        /// <summary>Takes the assembly apart (its document must be in a transaction): the members leave it and the assembly is deleted.</summary>
        public ICollection<ElementId> Disassemble()
        {
            if (!Document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            var members = GetMemberIds();
            foreach (var id in members)
                Document.GetElement(id).AssemblyInstanceId = ElementId.InvalidElementId;
            _memberIds.Clear();
            Document.Delete(Id);
            return members;
        }

        public ICollection<ElementId> GetMemberIds() => _memberIds.Where(id => Document?.GetElement(id) != null).ToList();

        public override string Name
        {
            get => AssemblyTypeName;
            set => AssemblyTypeName = value;
        }

        public ElementId NamingCategoryId { get; set; } = ElementId.InvalidElementId;

        public void RemoveMemberIds(ICollection<ElementId> memberIds)
        {
            foreach (var id in memberIds.ToList())
            {
                _memberIds.Remove(id);
                if (Document.GetElement(id) is Element member)
                    member.AssemblyInstanceId = ElementId.InvalidElementId;
            }
        }

        /// <summary>Makes the elements the members (its document must be in a transaction): those left out leave the assembly.</summary>
        public void SetMemberIds(ICollection<ElementId> memberIds)
        {
            if (!Document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            if (memberIds == null || memberIds.Count == 0 || memberIds.Any(id => Document.GetElement(id) == null))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The members are not elements of the document.");
            foreach (var id in GetMemberIds().Except(memberIds))
                Document.GetElement(id).AssemblyInstanceId = ElementId.InvalidElementId;
            _memberIds.Clear();
            _memberIds.AddRange(memberIds);
            foreach (var id in memberIds)
                Document.GetElement(id).AssemblyInstanceId = Id;
        }
    }
}
