/*
 * Loads plugin assemblies from the given paths and creates, from each assembly, the first type
 * marked with each of three attributes: obsolete-storage managers, GUID updaters and cleaners.
 * Methods are then subscribed to DocumentOpened. One passes the managers that report obsolete
 * storages in the opened document to a SubstituteEvent. One copies every extensible-storage entity
 * from each old schema GUID into a new schema built from the old one, recursing into nested
 * entities, then erases the old schema. One erases listed schemas outright. Each GUID list is
 * handled in its own transaction inside a single transaction group that is then assimilated. Each
 * Register call must be paired with its UnRegister.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using ObsoleteStoragesManager.Attributes;
using ObsoleteStoragesManager.Interfaces;
using ObsoleteStoragesManager.SubstituteEventNS;
using Element = Autodesk.Revit.DB.Element;
using Schema = Autodesk.Revit.DB.ExtensibleStorage.Schema;

namespace ObsoleteStoragesManager.ManagerNS
{
    /// <summary>
    /// Its only state is the three role lists and the event object. All are set once in the
    /// constructor and never replaced, so every document-open handler reads the same instances for
    /// the life of the Manager.
    /// </summary>
    public class Manager
    {
        /// <summary>
        /// Asked on every document open through GetManagersToRun. It holds at most one manager per
        /// loaded assembly, in the order of the paths given to the constructor.
        /// </summary>
        private readonly IList<IObsoleteStorageManager> _obsoleteStorageManagers;
        /// <summary>
        /// Each entry yields a list of (old GUID, new GUID) pairs. SubstituteStoragesFor24Revit
        /// handles each entry's list in its own transaction, in list order. At most one entry per
        /// assembly.
        /// </summary>
        private readonly IList<IGuidUpdaterFor24Revit> _guidUpdatersFor24Revit;
        /// <summary>
        /// Each entry yields schema GUIDs to erase. CleanStoragesEvent handles them after its fixed
        /// GUID list, one transaction per entry. At most one entry per assembly.
        /// </summary>
        private readonly IList<ICleanerForObsoleteStorages> _cleanersForObsoleteStorages;
        /// <summary>
        /// A single instance is created with the Manager and reused for every opened document. Only
        /// CheckAndSubstituteObsoleteStorages touches it.
        /// </summary>
        private readonly SubstituteEvent _event;

        /// <summary>
        /// Each of the three lists calls GetAssemblies on its own, so every path goes through
        /// Assembly.LoadFrom three times. A path that fails to load, or an assembly without the
        /// matching attributed type, just leaves that list shorter, because every load, scan and
        /// creation step swallows its own exceptions. An empty path list gives three empty lists
        /// and handlers that do nothing. A null list throws from LINQ.
        /// </summary>
        public Manager(IList<string> assemblyPaths)
        {
            _obsoleteStorageManagers = GetManagers(assemblyPaths);
            _guidUpdatersFor24Revit = GetManagersFor24Updater(assemblyPaths);
            _cleanersForObsoleteStorages = GetManagersForCleaner(assemblyPaths);
            _event = new SubstituteEvent();
        }

        /// <summary>
        /// Loads each path and drops the ones that throw, keeping input order. Example: paths
        /// [a.dll, missing.dll, b.dll] give two assemblies, a then b. The bare catch hides the
        /// exception type, so the caller cannot tell which path failed or why.
        /// </summary>
        private IList<Assembly> GetAssemblies(IList<string> assemblyPaths)
        {
            return assemblyPaths
                .Select(s =>
                {
                    try
                    {
                        return Assembly.LoadFrom(s);
                    }
                    catch
                    {
                        return null;
                    }
                })
                .Where(x => x != null)
                .ToList();
        }

        /// <summary>
        /// True only for a non-null entity whose native object is still alive (IsValidObject) and
        /// which is a real entity rather than an empty one (IsValid). The &amp;&amp; chain is
        /// evaluated left to right and stops at the first false, so the null test must stay first,
        /// otherwise IsValidObject would be called on null. It guards both element entities and
        /// nested entity field values before they are copied.
        /// </summary>
        private bool IsValidEntity(Entity oldEntity)
        {
            if (oldEntity != null
                && oldEntity.IsValidObject
                && oldEntity.IsValid())
                return true;
            return false;
        }

        /// <summary>
        /// Same load, pick, instantiate and drop-nulls pipeline as the other two role lookups, but
        /// for cleaners.
        /// </summary>
        private IList<ICleanerForObsoleteStorages> GetManagersForCleaner(IList<string> assemblyPaths)
        {
            var assemblies = GetAssemblies(assemblyPaths);
            return GetManagersFromAssembliesForCleaner(assemblies);
        }

        /// <summary>
        /// Assemblies that yield no cleaner give null and are filtered out, so the result can be
        /// shorter than the input or empty.
        /// </summary>
        private IList<ICleanerForObsoleteStorages> GetManagersFromAssembliesForCleaner(IList<Assembly> assemblies)
        {
            return assemblies
                .Select(GetManagerFromAssemblyForCleaner)
                .Where(x => x != null)
                .ToList();
        }
        /// <summary>
        /// Takes only the first type in the assembly that carries
        /// CleanerForObsoleteStoragesAttribute; any further attributed types in the same assembly
        /// are ignored. The inherit flag is true, so an attribute declared on a base class also
        /// counts. GetTypes can throw when a dependency cannot be resolved, and then the whole
        /// assembly yields null.
        /// </summary>
        private ICleanerForObsoleteStorages GetManagerFromAssemblyForCleaner(Assembly assembly)
        {
            Type type = null;
            try
            {
                type = assembly.GetTypes()
                    .FirstOrDefault(x => x.GetCustomAttributes(typeof(CleanerForObsoleteStoragesAttribute), true).Length > 0);
            }
            catch (Exception e)
            {
                // ignored
            }
            if (type == null)
                return null;
            // CreateInstance takes a type name, so a type without a full name cannot be created
            // here and is skipped.
            if (type.FullName == null)
                return null;
            try
            {
                // CreateInstance uses a public parameterless constructor. The as cast turns a type
                // that does not implement ICleanerForObsoleteStorages into null rather than an
                // exception, and the catch also absorbs exceptions thrown by the constructor
                // itself.
                return assembly.CreateInstance(type.FullName) as ICleanerForObsoleteStorages;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the updater list the same way as the other two roles, from a fresh load of the
        /// same paths.
        /// </summary>
        private IList<IGuidUpdaterFor24Revit> GetManagersFor24Updater(IList<string> assemblyPaths)
        {
            var assemblies = GetAssemblies(assemblyPaths);
            return GetManagersFromAssembliesFor24Updater(assemblies);
        }

        private IList<IGuidUpdaterFor24Revit> GetManagersFromAssembliesFor24Updater(IList<Assembly> assemblies)
        {
            return assemblies
                .Select(GetManagerFromAssemblyFor24Updater)
                .Where(x => x != null)
                .ToList();
        }
        /// <summary>
        /// Same lookup as the cleaner variant, keyed on GuidUpdaterFor24RevitAttribute and cast to
        /// IGuidUpdaterFor24Revit. A null result, whether from no attribute, a failed GetTypes, a
        /// missing constructor or a wrong interface, is dropped by the caller.
        /// </summary>
        private IGuidUpdaterFor24Revit GetManagerFromAssemblyFor24Updater(Assembly assembly)
        {
            Type type = null;
            try
            {
                type = assembly.GetTypes()
                    .FirstOrDefault(x => x.GetCustomAttributes(typeof(GuidUpdaterFor24RevitAttribute), true).Length > 0);
            }
            catch (Exception e)
            {
                // ignored
            }
            if (type == null)
                return null;
            if (type.FullName == null)
                return null;
            try
            {
                return assembly.CreateInstance(type.FullName) as IGuidUpdaterFor24Revit;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the list that GetManagersToRun filters on each document open.
        /// </summary>
        private IList<IObsoleteStorageManager> GetManagers(IList<string> assemblyPaths)
        {
            var assemblies = GetAssemblies(assemblyPaths);
            return GetManagersFromAssemblies(assemblies);
        }

        private IList<IObsoleteStorageManager> GetManagersFromAssemblies(IList<Assembly> assemblies)
        {
            return assemblies
                .Select(GetManagerFromAssembly)
                .Where(x => x != null)
                .ToList();
        }
        /// <summary>
        /// Picks the first type with ObsoleteStorageManagerAttribute in the assembly and creates
        /// it. Every failure path returns null instead of throwing, so one faulty plugin assembly
        /// cannot stop the constructor.
        /// </summary>
        private IObsoleteStorageManager GetManagerFromAssembly(Assembly assembly)
        {
            Type type = null;
            try
            {
                type = assembly.GetTypes()
                    .FirstOrDefault(x => x.GetCustomAttributes(typeof(ObsoleteStorageManagerAttribute), true).Length > 0);
            }
            catch (Exception e)
            {
                // ignored
            }
            if (type == null)
                return null;
            if (type.FullName == null)
                return null;
            try
            {
                return assembly.CreateInstance(type.FullName) as IObsoleteStorageManager;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adding the same handler twice makes it run twice per opened document. Each UnRegister
        /// call removes one subscription, so the calls must be balanced.
        /// </summary>
        public void Register(UIControlledApplication uiControlledApplication)
        {
            uiControlledApplication.ControlledApplication.DocumentOpened += CheckAndSubstituteObsoleteStorages;
        }

        /// <summary>
        /// Removing a handler that was never added leaves the event unchanged.
        /// </summary>
        public void UnRegister(UIControlledApplication uiControlledApplication)
        {
            uiControlledApplication.ControlledApplication.DocumentOpened -= CheckAndSubstituteObsoleteStorages;
        }

        /// <summary>
        /// Subscribes the schema migration handler. It is independent of Register and
        /// RegisterCleaner, so any combination of the three can be active.
        /// </summary>
        public void Register_24(UIControlledApplication uiControlledApplication)
        {
            uiControlledApplication.ControlledApplication.DocumentOpened += SubstituteStoragesFor24Revit;
        }

        /// <summary>
        /// Pairs with Register_24. Call it with the same application object.
        /// </summary>
        public void UnRegister_24(UIControlledApplication uiControlledApplication)
        {
            uiControlledApplication.ControlledApplication.DocumentOpened -= SubstituteStoragesFor24Revit;
        }

        /// <summary>
        /// Subscribes the cleaner. If both this and Register_24 are active, both run on each
        /// DocumentOpened, in the event's own invocation order.
        /// </summary>
        public void RegisterCleaner(UIControlledApplication uiControlledApplication)
        {
            uiControlledApplication.ControlledApplication.DocumentOpened += CleanStoragesEvent;
        }

        /// <summary>
        /// Pairs with RegisterCleaner.
        /// </summary>
        public void UnRegisterCleaner(UIControlledApplication uiControlledApplication)
        {
            uiControlledApplication.ControlledApplication.DocumentOpened -= CleanStoragesEvent;
        }


        /// <summary>
        /// The opened document is only used to ask each manager whether its obsolete storages
        /// exist. Only the managers that answer yes are handed to the substitute event.
        /// </summary>
        private void CheckAndSubstituteObsoleteStorages(
            object sender, DocumentOpenedEventArgs e)
        {
            var doc = e.Document;
            var managers = GetManagersToRun(doc);
            // When no manager reports anything, the event is not raised at all, so its work
            // happens only for documents that need it.
            if (!managers.Any())
                return;
            _event.Raise(managers);
        }

        /// <summary>
        /// ToList runs every manager's check right away, once per opened document. There is no
        /// catch here, so an exception from a manager's check leaves this handler.
        /// </summary>
        private IList<IObsoleteStorageManager> GetManagersToRun(Document doc)
        {
            return _obsoleteStorageManagers
                .Where(x => x.DoObsoleteStoragesExist(doc))
                .ToList();
        }

        /// <summary>
        /// Opens one transaction group for the document and gives each updater's pair list its own
        /// transaction, then assimilates the group so the whole pass shows as one undo item. The
        /// early return means that, with no updaters loaded, no group is started at all.
        /// </summary>
        private void SubstituteStoragesFor24Revit(
            object sender, DocumentOpenedEventArgs e)
        {
            if (!_guidUpdatersFor24Revit.Any())
                return;
            var doc = e.Document;
            using (TransactionGroup tg = new TransactionGroup(doc))
            {
                // The group and transaction names are labels only; the code never reads them back.
                tg.Start("Замена схем данных");

                foreach (var guidUpdaterFor24Revit in _guidUpdatersFor24Revit)
                {
                    // An updater's pairs do two jobs: each pair is migrated, and the whole list is
                    // the lookup table for remapping nested sub-schema GUIDs. A nested schema is
                    // therefore mapped only if its pair comes from the same updater.
                    var guidsFromOneProject = guidUpdaterFor24Revit.GetGuidsForAllStorages();
                    TransactionUpdateStoragesForOneProject(doc, guidsFromOneProject);
                }

                // Assimilate merges the committed inner transactions into one; rolled-back ones
                // add nothing. If an exception escapes before this line, disposing the still-open
                // group rolls it back.
                tg.Assimilate();
            }
        }

        /// <summary>
        /// Commits when UpdatingStoragesForOneProject reports that at least one pair succeeded, and
        /// rolls back otherwise. Example: pairs P1 and P2, P1 returns true and P2 returns false.
        /// The transaction commits, so everything done for the document in it, including P2's steps
        /// up to its failure, is kept.
        /// </summary>
        private void TransactionUpdateStoragesForOneProject(
            Document doc, List<(Guid, Guid)> guidsFromOneProject)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Замена схем данных");
                if (UpdatingStoragesForOneProject(doc, guidsFromOneProject))
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }

        /// <summary>
        /// ToList runs TryToUpdateOneStorage for every pair before Any looks at the results.
        /// Without it, Any would stop at the first true. Example: pairs A, B, C with A false and B
        /// true would leave C unmigrated. The result is true if any pair returned true. An empty
        /// list gives false, so the caller rolls back an empty transaction.
        /// </summary>
        private bool UpdatingStoragesForOneProject(
            Document doc, List<(Guid, Guid)> guidsFromOneProject)
        {
            var isSuccess = guidsFromOneProject
                .Select(x => TryToUpdateOneStorage(doc, x, guidsFromOneProject))
                .ToList()
                .Any(x => x);
            return isSuccess;
        }

        /// <summary>
        /// Migrates one (old, new) pair. It returns true when the old schema is unknown in the
        /// session, or after copying each element's entity into the new schema; it returns false
        /// only when an exception escapes the outer try. Fields are read from the old entity
        /// through Entity.Get&lt;T&gt;, with T known only at run time, and written through
        /// SetValueToFieldExecutor&lt;T&gt;. The same steps are repeated in
        /// CopyEntityFromOneToAnother for nested entities.
        /// </summary>
        private bool TryToUpdateOneStorage(
            Document doc, (Guid oldGuid, Guid newGuid) storageGuids, List<(Guid oldGuid, Guid newGuid)> guidsFromOneProject)
        {
            try
            {
                var oldStorageGuid = storageGuids.oldGuid;
                // Schema.Lookup finds schemas known in the current session by GUID. A null result
                // means there is nothing to migrate, and that counts as success so the caller can
                // still commit.
                Schema oldSchema = Schema.Lookup(oldStorageGuid);
                if (oldSchema is null)
                    return true;
                // The field list is read once and reused to build the new schema and to copy every
                // element. Both schemas therefore share field names, which is what lets the copy
                // write each value under the same FieldName.
                var oldSchemaFields = oldSchema.ListFields().ToList();
                // ExtensibleStorageFilter keeps only elements that carry an entity of the old
                // schema. With no such element, the new schema is never built and the method goes
                // straight to the erase step.
                var elements = new FilteredElementCollector(doc)
                    .WherePasses(new ExtensibleStorageFilter(oldStorageGuid)).ToList();
                var copyFailed = false;
                if (elements.Any())
                {
                    var newStorageGuid = storageGuids.newGuid;
                    // The new schema is fetched or built only when some element needs it. The pair
                    // list is passed so that sub-schema GUIDs of entity-valued fields are remapped
                    // to their new GUIDs.
                    var newSchema = GetOrCreateStorage(newStorageGuid, oldSchema, oldSchemaFields, guidsFromOneProject);
                    foreach (var element in elements)
                    {
                        // A try around each element. A throw while copying one element sets
                        // copyFailed and moves on, so the other elements still migrate.
                        try
                        {
                            // Get the Entity in the element
                            Entity oldEntity = element.GetEntity(oldSchema);

                            // An element whose entity is empty or no longer valid gets no new
                            // entity. Its old entity is removed if possible; a failing delete is
                            // ignored, and the loop moves to the next element.
                            if (!IsValidEntity(oldEntity))
                            {
                                try
                                {
                                    element.DeleteEntity(oldSchema);
                                }
                                catch (Exception e)
                                {
                                    // ignored
                                }

                                continue;
                            }

                            // Starts an empty entity of the new schema. Any field not set by the
                            // branches below keeps its default value in the copy.
                            Entity newEntity = new Entity(newSchema);

                            // Each field is dispatched first by container type (simple, array,
                            // map), then by the field's spec TypeId. An empty TypeId means a field
                            // with no unit. Otherwise the lower-cased TypeId is tested for the
                            // substrings time, angle, number, length and area in that order, and
                            // the first match picks the unit used to read and write. A spec
                            // matching none of the five is not copied.
                            foreach (var oldSchemaField in oldSchemaFields)
                            {
                                if (oldSchemaField.ContainerType == ContainerType.Simple)
                                {
                                    // Fields with no spec are read with the Entity.Get overload
                                    // that takes only a field name.
                                    if (oldSchemaField.GetSpecTypeId().TypeId == string.Empty)
                                    {
                                        var type = oldSchemaField.ValueType;
                                        // Entity.Get is generic and the field's type is only known
                                        // at run time, so the overload is found by reflection: a
                                        // public instance method named Get with exactly one string
                                        // parameter. If no such method is found, mi0, mi and the
                                        // value all end up null.
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 1
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string)));
                                        // Binds the generic argument to the field's value type.
                                        // Example: ValueType int gives Get<int>(name), and
                                        // ValueType Entity gives Get<Entity>(name).
                                        var mi = mi0?.MakeGenericMethod(type);
                                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { oldSchemaField.FieldName });
                                        // An entity-valued field points at a sub-schema that may
                                        // itself be replaced, so it is copied recursively rather
                                        // than set directly. An empty or invalid sub-entity skips
                                        // Set and leaves the field at its default.
                                        if (type.Equals(typeof(Entity)))
                                        {
                                            if (IsValidEntity(oldFieldValue as Entity))
                                                newEntity.Set(oldSchemaField.FieldName,
                                                    CopyEntityFromOneToAnother(doc, oldFieldValue as Entity,
                                                        guidsFromOneProject));
                                        }
                                        else
                                        {
                                            // SetValueToFieldExecutor<T> is built for the field's
                                            // type at run time and then used through the
                                            // non-generic ISetValueToFieldExecutor, so Execute can
                                            // be called without knowing T. If the cast fails, the
                                            // ?. call skips the write silently. The spec passed on
                                            // is the field's own, which is empty here.
                                            var setValueToFieldExecutor =
                                                Activator.CreateInstance(
                                                    typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type })) as
                                                    ISetValueToFieldExecutor;
                                            setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                                oldSchemaField.GetSpecTypeId());
                                        }
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("time"))
                                    {
                                        // Time specs use the Get overload that takes a field name
                                        // and a ForgeTypeId. The value is read in
                                        // UnitTypeId.Seconds, and Seconds is passed to Execute as
                                        // well, so reading and writing use the same unit.
                                        var type = oldSchemaField.ValueType;
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(type);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.Seconds });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.Seconds);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("angle"))
                                    {
                                        // Angle specs: read and written with UnitTypeId.Radians
                                        // through the same two-parameter Get overload.
                                        var type = oldSchemaField.ValueType;
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(type);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.Radians });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.Radians);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("number"))
                                    {
                                        // Specs containing number: read and written with
                                        // UnitTypeId.Custom.
                                        var type = oldSchemaField.ValueType;
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(type);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.Custom });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.Custom);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("length"))
                                    {
                                        // Length specs: read and written with UnitTypeId.Feet.
                                        var type = oldSchemaField.ValueType;
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(type);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.Feet });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.Feet);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("area"))
                                    {
                                        // Area specs: read and written with UnitTypeId.SquareFeet.
                                        // This is the last simple branch; a spec that reaches past
                                        // it is left unset.
                                        var type = oldSchemaField.ValueType;
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(type);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.SquareFeet });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.SquareFeet);
                                    }
                                }
                                else if (oldSchemaField.ContainerType == ContainerType.Array)
                                {
                                    // Array fields are read as IList<ValueType>. Example:
                                    // ValueType double gives Get<IList<double>>(name).
                                    if (oldSchemaField.GetSpecTypeId().TypeId == string.Empty)
                                    {
                                        var type = oldSchemaField.ValueType;
                                        var collectionType = typeof(IList<>).MakeGenericType(type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 1
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { oldSchemaField.FieldName });
                                        // Arrays of entities are rebuilt item by item through the
                                        // recursive copy and written with Set<IList<Entity>>. A
                                        // null or empty list skips the Set, so the field keeps its
                                        // default value.
                                        if (type.Equals(typeof(Entity)))
                                        {
                                            var newValue = new List<Entity>();
                                            var oldValues = oldFieldValue as IList<Entity>;
                                            if (oldValues != null)
                                                if (oldValues.Any())
                                                {
                                                    foreach (var oldValue in oldValues)
                                                    {
                                                        newValue.Add(CopyEntityFromOneToAnother(doc, oldValue,
                                                            guidsFromOneProject));
                                                    }

                                                    newEntity.Set<IList<Entity>>(oldSchemaField.FieldName, newValue);
                                                }
                                        }
                                        else
                                        {
                                            // The executor is built for the list type, not the
                                            // element type, since the whole IList is written in
                                            // one call.
                                            var setValueToFieldExecutor =
                                                Activator.CreateInstance(
                                                    typeof(SetValueToFieldExecutor<>).MakeGenericType(new[]
                                                        { collectionType })) as ISetValueToFieldExecutor;
                                            setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                                oldSchemaField.GetSpecTypeId());
                                        }
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("time"))
                                    {
                                        // Time arrays: read and written with UnitTypeId.Feet
                                        // through the two-parameter Get.
                                        var type = oldSchemaField.ValueType;
                                        var collectionType = typeof(IList<>).MakeGenericType(type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.Feet });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.Feet);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("angle"))
                                    {
                                        // Angle arrays: read and written with UnitTypeId.Radians.
                                        var type = oldSchemaField.ValueType;
                                        var collectionType = typeof(IList<>).MakeGenericType(type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.Radians });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.Radians);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("number"))
                                    {
                                        // Number arrays: read and written with UnitTypeId.Custom.
                                        var type = oldSchemaField.ValueType;
                                        var collectionType = typeof(IList<>).MakeGenericType(type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.Custom });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.Custom);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("length"))
                                    {
                                        // Length arrays: read and written with UnitTypeId.General.
                                        var type = oldSchemaField.ValueType;
                                        var collectionType = typeof(IList<>).MakeGenericType(type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.General });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.General);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("area"))
                                    {
                                        // Area arrays: read and written with
                                        // UnitTypeId.SquareFeet.
                                        var type = oldSchemaField.ValueType;
                                        var collectionType = typeof(IList<>).MakeGenericType(type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.SquareFeet });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.SquareFeet);
                                    }
                                }
                                else if (oldSchemaField.ContainerType == ContainerType.Map)
                                {
                                    // Map fields are read as IDictionary<KeyType, ValueType>.
                                    // Example: KeyType string and ValueType int give
                                    // IDictionary<string, int>. Unlike the simple and array
                                    // branches, there is no separate entity case: the dictionary
                                    // goes to the executor whatever its value type.
                                    if (oldSchemaField.GetSpecTypeId().TypeId == string.Empty)
                                    {
                                        var type = oldSchemaField.ValueType;
                                        var type1 = oldSchemaField.KeyType;
                                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1, type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 1
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { oldSchemaField.FieldName });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            oldSchemaField.GetSpecTypeId());
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("time"))
                                    {
                                        // Time maps: read and written with UnitTypeId.Feet.
                                        var type = oldSchemaField.ValueType;
                                        var type1 = oldSchemaField.KeyType;
                                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1, type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.Feet });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.Feet);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("angle"))
                                    {
                                        // Angle maps: read and written with UnitTypeId.Radians.
                                        var type = oldSchemaField.ValueType;
                                        var type1 = oldSchemaField.KeyType;
                                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1, type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.Radians });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.Radians);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("number"))
                                    {
                                        // Number maps: read and written with UnitTypeId.Custom.
                                        var type = oldSchemaField.ValueType;
                                        var type1 = oldSchemaField.KeyType;
                                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1, type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.Custom });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.Custom);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("length"))
                                    {
                                        // Length maps: read and written with UnitTypeId.General.
                                        var type = oldSchemaField.ValueType;
                                        var type1 = oldSchemaField.KeyType;
                                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1, type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.General });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.General);
                                    }
                                    else if (oldSchemaField.GetSpecTypeId().TypeId.ToLower().Contains("area"))
                                    {
                                        // Area maps: read and written with UnitTypeId.SquareFeet.
                                        var type = oldSchemaField.ValueType;
                                        var type1 = oldSchemaField.KeyType;
                                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1, type);
                                        var mi0 =
                                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                                           System.Reflection.BindingFlags.Instance)
                                                .FirstOrDefault(x =>
                                                    x.Name.Equals("Get") &&
                                                    x.GetParameters().Length == 2
                                                    && x.GetParameters()[0].ParameterType.Equals(typeof(string))
                                                    && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                                        var mi = mi0?.MakeGenericMethod(collectionType);
                                        var oldFieldValue = mi?.Invoke(oldEntity,
                                            new object[] { oldSchemaField.FieldName, UnitTypeId.SquareFeet });
                                        var setValueToFieldExecutor =
                                            Activator.CreateInstance(
                                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                                ISetValueToFieldExecutor;
                                        setValueToFieldExecutor?.Execute(newEntity, oldSchemaField, oldFieldValue,
                                            UnitTypeId.SquareFeet);
                                    }
                                }
                            }

                            // Reached only if no field copy threw, since any exception above jumps
                            // to the catch first. The element then loses its old entity and gets
                            // the new one, which is what the ExtensibleStorageFilter will find
                            // from now on.
                            element.DeleteEntity(oldSchema);
                            element.SetEntity(newEntity);
                        }
                        catch (Exception e)
                        {
                            // The exception itself is discarded; only this flag records that some
                            // element failed.
                            copyFailed = true;
                        }
                    }
                }

                // This erases the old schema and every entity still using it, across the whole
                // document. It runs even when the old schema had no elements, but it is skipped
                // when any element's copy threw inside the loop, so their old data is kept. Any
                // exception in this method makes it return false, and the caller then
                // rolls back the whole transaction for this project.
                if (!copyFailed)
                    doc.EraseSchemaAndAllEntities(oldSchema);
                // Returns true even when copyFailed is set, so the caller still commits the
                // elements that did migrate. The skipped erase is the only trace of a per-element
                // failure.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a copy of a nested entity under its mapped schema. It finds the pair whose old
        /// GUID equals the entity's schema GUID, takes the first match if there are duplicates,
        /// gets or builds that schema, then copies fields with the same dispatch as
        /// TryToUpdateOneStorage, recursing for entity fields. It has no try/catch, so any
        /// exception goes to the element-level catch of the caller. Recursion depth follows the
        /// nesting of the schemas.
        /// </summary>
        private Entity CopyEntityFromOneToAnother(
            Document doc, Entity oldEntity, List<(Guid oldGuid, Guid newGuid)> guidsFromOneProject)
        {
            // oldEntity is dereferenced without a null check. Callers skip a nested field that
            // holds no entity, so that field keeps its default in the new entity.
            var oldEntitySchema = oldEntity.Schema;
            // The nested schema's own field list drives both the new schema and the copy,
            // independent of the parent's fields.
            var fields = oldEntitySchema.ListFields().ToList();
            var storageGuid = Guid.Empty;
            // GUIDs are matched by comparing their lower-cased string forms. The same test runs
            // twice: once to check for a match and once to take the first match's newGuid. When no
            // pair matches, storageGuid keeps its initial value.
            if (guidsFromOneProject.Where(x => x.oldGuid.ToString().ToLower() == oldEntitySchema.GUID.ToString().ToLower()).Any())
                storageGuid = guidsFromOneProject.Where(x => x.oldGuid.ToString().ToLower() == oldEntitySchema.GUID.ToString().ToLower()).FirstOrDefault().newGuid;
            Entity newEntity = null;

            //new entity
            newEntity = new Entity(GetOrCreateStorage(storageGuid, oldEntitySchema, fields, guidsFromOneProject));

            foreach (var field in fields)
            {
                // Simple fields follow the same order as the top-level copy: no spec first, then
                // the substrings time, angle, number, length and area.
                if (field.ContainerType == ContainerType.Simple)
                {
                    // Fields with no spec go through the one-parameter Get found by reflection.
                    if (field.GetSpecTypeId().TypeId == string.Empty)
                    {
                        var type = field.ValueType;
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.Equals(typeof(string)));
                        var mi = mi0?.MakeGenericMethod(type);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName });
                        // An entity-valued field is copied by calling this method again. The
                        // IsValidEntity check stops the recursion at empty sub-entities and leaves
                        // the field at its default.
                        if (type.Equals(typeof(Entity)))
                        {
                            if (IsValidEntity(oldFieldValue as Entity))
                                newEntity.Set(field.FieldName, CopyEntityFromOneToAnother(doc, oldFieldValue as Entity, guidsFromOneProject));
                        }
                        else
                        {
                            // Non-entity fields are written by a SetValueToFieldExecutor built for
                            // the field's value type; a failed cast skips the write.
                            var setValueToFieldExecutor =
                                Activator.CreateInstance(
                                    typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type }))
                                    as ISetValueToFieldExecutor;
                            setValueToFieldExecutor?.Execute(
                                newEntity, field, oldFieldValue, field.GetSpecTypeId());
                        }
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("time"))
                    {
                        // Time fields here are read and written with UnitTypeId.Feet.
                        var type = field.ValueType;
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(type);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.Feet });
                        var setValueToFieldExecutor =
                        Activator.CreateInstance(
                            typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type })) as
                        ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.Feet);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("angle"))
                    {
                        // Angle fields: UnitTypeId.Radians for both the read and the write.
                        var type = field.ValueType;
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(type);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.Radians });
                        var setValueToFieldExecutor =
                        Activator.CreateInstance(
                            typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type })) as
                        ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.Radians);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("number"))
                    {
                        // Number fields: UnitTypeId.Custom for both.
                        var type = field.ValueType;
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(type);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.Custom });
                        var setValueToFieldExecutor =
                        Activator.CreateInstance(
                            typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type })) as
                        ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.Custom);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("length"))
                    {
                        // Length fields: UnitTypeId.General for both.
                        var type = field.ValueType;
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(type);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.General });
                        var setValueToFieldExecutor =
                        Activator.CreateInstance(
                            typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type })) as
                        ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.General);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("area"))
                    {
                        // Area fields: UnitTypeId.SquareFeet for both.
                        var type = field.ValueType;
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(type);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.SquareFeet });
                        var setValueToFieldExecutor =
                        Activator.CreateInstance(
                            typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { type })) as
                        ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.SquareFeet);
                    }
                }
                else if (field.ContainerType == ContainerType.Array)
                {
                    // Array fields with no spec are read as IList of the value type.
                    if (field.GetSpecTypeId().TypeId == string.Empty)
                    {
                        var type = field.ValueType;
                        var collectionType = typeof(IList<>).MakeGenericType(type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.Equals(typeof(string)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName });
                        // Lists of entities are rebuilt through recursion and set only when the
                        // list is non-null and non-empty.
                        if (type.Equals(typeof(Entity)))
                        {
                            var newValue = new List<Entity>();
                            var oldValues = oldFieldValue as IList<Entity>;
                            if (oldValues != null)
                                if (oldValues.Any())
                                {
                                    foreach (var oldValue in oldValues)
                                    {
                                        newValue.Add(CopyEntityFromOneToAnother(doc, oldValue, guidsFromOneProject));
                                    }
                                    newEntity.Set<IList<Entity>>(field.FieldName, newValue);
                                }
                        }
                        else
                        {
                            // Other lists go to an executor built for the list type.
                            var setValueToFieldExecutor = 
                                Activator.CreateInstance(
                                    typeof(SetValueToFieldExecutor<>).MakeGenericType(new[]{collectionType}))as ISetValueToFieldExecutor;
                            setValueToFieldExecutor?.Execute(
                                newEntity, field, oldFieldValue, field.GetSpecTypeId());
                        }
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("time"))
                    {
                        // Time arrays: UnitTypeId.Feet.
                        var type = field.ValueType;
                        var collectionType = typeof(IList<>).MakeGenericType(type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.Feet });
                        var setValueToFieldExecutor =
                            Activator.CreateInstance(
                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.Feet);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("angle"))
                    {
                        // Angle arrays: UnitTypeId.Radians.
                        var type = field.ValueType;
                        var collectionType = typeof(IList<>).MakeGenericType(type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.Radians });
                        var setValueToFieldExecutor =
                            Activator.CreateInstance(
                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.Radians);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("number"))
                    {
                        // Number arrays: UnitTypeId.Custom.
                        var type = field.ValueType;
                        var collectionType = typeof(IList<>).MakeGenericType(type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.Custom });
                        var setValueToFieldExecutor =
                            Activator.CreateInstance(
                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.Custom);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("length"))
                    {
                        // Length arrays: UnitTypeId.General.
                        var type = field.ValueType;
                        var collectionType = typeof(IList<>).MakeGenericType(type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.General });
                        var setValueToFieldExecutor =
                            Activator.CreateInstance(
                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.General);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("area"))
                    {
                        // Area arrays: UnitTypeId.SquareFeet.
                        var type = field.ValueType;
                        var collectionType = typeof(IList<>).MakeGenericType(type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.SquareFeet });
                        var setValueToFieldExecutor =
                            Activator.CreateInstance(
                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.SquareFeet);
                    }
                }
                else if (field.ContainerType == ContainerType.Map)
                {
                    // Map fields are read as IDictionary<KeyType, ValueType> and passed whole to
                    // the executor, with no entity recursion.
                    if (field.GetSpecTypeId().TypeId == string.Empty)
                    {
                        var type = field.ValueType;
                        var type1 = field.KeyType;
                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1,type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.Equals(typeof(string)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName });
                        var setValueToFieldExecutor =
                            Activator.CreateInstance(
                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            field.GetSpecTypeId());
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("time"))
                    {
                        // Time maps: UnitTypeId.Feet.
                        var type = field.ValueType;
                        var type1 = field.KeyType;
                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1, type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.Feet });
                        var setValueToFieldExecutor =
                            Activator.CreateInstance(
                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.Feet);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("angle"))
                    {
                        // Angle maps: UnitTypeId.Radians.
                        var type = field.ValueType;
                        var type1 = field.KeyType;
                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1, type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.Radians });
                        var setValueToFieldExecutor =
                            Activator.CreateInstance(
                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.Radians);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("number"))
                    {
                        // Number maps: UnitTypeId.Custom.
                        var type = field.ValueType;
                        var type1 = field.KeyType;
                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1, type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.Custom });
                        var setValueToFieldExecutor =
                            Activator.CreateInstance(
                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.Custom);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("length"))
                    {
                        // Length maps: UnitTypeId.General.
                        var type = field.ValueType;
                        var type1 = field.KeyType;
                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1, type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.General });
                        var setValueToFieldExecutor =
                            Activator.CreateInstance(
                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.General);
                    }
                    else if (field.GetSpecTypeId().TypeId.ToLower().Contains("area"))
                    {
                        // Area maps: UnitTypeId.SquareFeet.
                        var type = field.ValueType;
                        var type1 = field.KeyType;
                        var collectionType = typeof(IDictionary<,>).MakeGenericType(type1, type);
                        var mi0 =
                            oldEntity.GetType().GetMethods(System.Reflection.BindingFlags.Public |
                                                           System.Reflection.BindingFlags.Instance)
                                .FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.Equals(typeof(string)) && x.GetParameters()[1].ParameterType.Equals(typeof(ForgeTypeId)));
                        var mi = mi0?.MakeGenericMethod(collectionType);
                        var oldFieldValue = mi?.Invoke(oldEntity, new object[] { field.FieldName, UnitTypeId.SquareFeet });
                        var setValueToFieldExecutor =
                            Activator.CreateInstance(
                                typeof(SetValueToFieldExecutor<>).MakeGenericType(new[] { collectionType })) as
                                ISetValueToFieldExecutor;
                        setValueToFieldExecutor?.Execute(newEntity, field, oldFieldValue,
                            UnitTypeId.SquareFeet);
                    }
                }
            }
            // Returns the filled entity without attaching it; the caller either Sets it into a
            // parent field or adds it to a list.
            return newEntity;
        }

        /// <summary>
        /// Returns the schema registered under newStorageGuid if one exists, unchanged. Otherwise
        /// it builds one that copies each old field's name, container kind, key and value type and
        /// spec, with sub-schema GUIDs remapped through the pairs, and gives it a name from
        /// GetNewStoragename. Because an existing schema is returned as is, fields are only laid
        /// out the first time the GUID is built in a session. Being public and static, it needs no
        /// Manager state.
        /// </summary>
        public static Schema GetOrCreateStorage(Guid newStorageGuid, Schema oldSchema, List<Field> oldSchemaFields, List<(Guid oldGuid, Guid newGuid)> guidsFromOneProject)
        {
            var editSchema = Schema.Lookup(newStorageGuid);
            if (editSchema is null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(newStorageGuid);

                // Only the read access level is set in this method.
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

                foreach (var field in oldSchemaFields)
                {
                    if (field.ContainerType == ContainerType.Simple)
                    {
                        // Reusing the exact field name is what lets the copy code write each value
                        // under oldSchemaField.FieldName.
                        var simpleField = schemaBuilder.AddSimpleField(field.FieldName, field.ValueType);
                        // NeedsUnits is true only for value types that carry units. Copying the
                        // spec for those is what makes the unit-aware Get and Set calls in the
                        // copy code valid for this field.
                        if (simpleField.NeedsUnits())
                        {
                            simpleField.SetSpec(field.GetSpecTypeId());
                        }

                        // Entity-valued fields need a sub-schema GUID. If the old sub-schema has a
                        // pair in the list, the field points at the new GUID; if it has none,
                        // SetSubSchemaGUID is not called.
                        if (simpleField.NeedsSubSchemaGUID())
                        {
                            Guid storageGuid = Guid.Empty;
                            if (guidsFromOneProject.Where(x =>
                                x.oldGuid.ToString().ToLower() == field.SubSchemaGUID.ToString().ToLower()).Any())
                            {
                                // First matching pair wins, the same rule as in
                                // CopyEntityFromOneToAnother, so a parent field and the nested
                                // entity copied into it resolve to the same new GUID.
                                storageGuid = guidsFromOneProject
                                    .Where(x =>
                                        x.oldGuid.ToString().ToLower() == field.SubSchemaGUID.ToString().ToLower())
                                    .FirstOrDefault().newGuid;
                                simpleField.SetSubSchemaGUID(storageGuid);
                            }
                        }
                    }
                    else if (field.ContainerType == ContainerType.Array)
                    {
                        // Array fields copy name, value type, spec and sub-schema mapping in the
                        // same way as simple fields.
                        var arrayField = schemaBuilder.AddArrayField(field.FieldName, field.ValueType);
                        if (arrayField.NeedsUnits())
                        {
                            arrayField.SetSpec(field.GetSpecTypeId());
                        }

                        if (arrayField.NeedsSubSchemaGUID())
                        {
                            Guid storageGuid = Guid.Empty;
                            if (guidsFromOneProject.Where(x =>
                                x.oldGuid.ToString().ToLower() == field.SubSchemaGUID.ToString().ToLower()).Any())
                            {
                                storageGuid = guidsFromOneProject
                                    .Where(x =>
                                        x.oldGuid.ToString().ToLower() == field.SubSchemaGUID.ToString().ToLower())
                                    .FirstOrDefault().newGuid;
                                arrayField.SetSubSchemaGUID(storageGuid);
                            }
                        }
                    }
                    else if (field.ContainerType == ContainerType.Map)
                    {
                        // Map fields also carry the key type, passed before the value type as
                        // AddMapField expects.
                        var mapField = schemaBuilder.AddMapField(field.FieldName, field.KeyType, field.ValueType);
                        if (mapField.NeedsUnits())
                        {
                            mapField.SetSpec(field.GetSpecTypeId());
                        }

                        if (mapField.NeedsSubSchemaGUID())
                        {
                            Guid storageGuid = Guid.Empty;
                            if (guidsFromOneProject.Where(x =>
                                x.oldGuid.ToString().ToLower() == field.SubSchemaGUID.ToString().ToLower()).Any())
                            {
                                storageGuid = guidsFromOneProject
                                    .Where(x =>
                                        x.oldGuid.ToString().ToLower() == field.SubSchemaGUID.ToString().ToLower())
                                    .FirstOrDefault().newGuid;
                                mapField.SetSubSchemaGUID(storageGuid);
                            }
                        }
                    }
                }

                // The name must be set before Finish, since Finish turns the builder into a
                // registered schema.
                var schemaName = GetNewStoragename(oldSchema);
                schemaBuilder.SetSchemaName(schemaName);
                // After Finish, Schema.Lookup finds the new GUID, so later calls for the same GUID
                // take the early path.
                editSchema = schemaBuilder.Finish();
            }

            return editSchema;
        }
        
        /// <summary>
        /// Maps an old schema name to the new one. Example: "Foo" becomes "Foo24". The two listed
        /// names and their 24 forms map to a fixed 24 form, so "UpMey24" stays "UpMey24" instead of
        /// becoming "UpMey2424".
        /// </summary>
        private static string GetNewStoragename(Schema oldSchema)
        {
            switch (oldSchema.SchemaName)
            {
                case "UpMey":
                case "UpMey24":
                    return "UpMey24";
                case "MeyMey":
                case "MeyMey24":
                    return "MeyMey24";
                default:
                    // Any other name always gets "24" appended, even if it already ends in 24.
                    // Example: "Foo24" becomes "Foo2424".
                    return oldSchema.SchemaName + "24";
            }
        }

        /// <summary>
        /// Unlike the migration handler, there is no early return: the group is started on every
        /// opened document, the fixed GUID list is cleaned first, and then each loaded cleaner's
        /// list follows, each in its own transaction. Assimilate turns the pass into one undo item.
        /// </summary>
        private void CleanStoragesEvent(
            object sender, DocumentOpenedEventArgs e)
        {
            using (TransactionGroup tg = new TransactionGroup(e.Document))
            {
                tg.Start("Удаление устаревших схем данных");
                var doc = e.Document;

                {
                    // These three GUIDs are cleaned on every document open, before any loaded
                    // cleaner runs, in a transaction of their own.
                    var guidsForCleaner = new List<Guid>()
                    {
                        new Guid("291B9838-72C9-443D-8DB1-CE05128BFC75"),
                        new Guid("29f12aeb-c3cd-40e1-8ad3-a4c00c162a03"),
                        new Guid("f58832ee-a473-44a6-9511-73882b4a0c0c"),
                    };
                    TransactionCleanerForOneProject(doc, guidsForCleaner);
                }

                foreach (var cleanerForObsoleteStorage in _cleanersForObsoleteStorages)
                {
                    // Cleaners run in list order, each in its own transaction, so one cleaner's
                    // rollback does not undo another's commit.
                    var guidsFromOneProject = cleanerForObsoleteStorage.GetGuidsForCleaner();
                    TransactionCleanerForOneProject(doc, guidsFromOneProject);
                }

                tg.Assimilate();
            }
        }

        /// <summary>
        /// Commits if at least one GUID in the list was handled without an exception, and rolls
        /// back otherwise, the same rule as the migration transactions.
        /// </summary>
        private void TransactionCleanerForOneProject(
            Document doc, List<Guid> guidsFromOneProject)
        {
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Очистка схем данных");
                if (CleanerForOneProject(doc, guidsFromOneProject))
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }

        /// <summary>
        /// ToList makes every GUID get cleaned before Any checks the results. Otherwise the first
        /// true would stop the rest. An empty list returns false and rolls back.
        /// </summary>
        private bool CleanerForOneProject(
            Document doc, List<Guid> guidsFromOneProject)
        {
            var isSuccess = guidsFromOneProject
                .Select(x => TryToCleanOneStorage(doc, x))
                .ToList()
                .Any(x => x);
            return isSuccess;
        }

        /// <summary>
        /// Erases one schema. An unknown GUID counts as success. Each element's entity of that
        /// schema is deleted first, ignoring per-element failures; then the schema and any entities
        /// still using it are erased from the document. An exception in the lookup, the collection
        /// or the erase returns false.
        /// </summary>
        private bool TryToCleanOneStorage(
            Document doc, Guid guidForCleaning)
        {
            try
            {
                Schema oldSchema = Schema.Lookup(guidForCleaning);
                if (oldSchema is null)
                    return true;
                var oldSchemaFields = oldSchema.ListFields().ToList();
                // Collects only the elements that carry an entity of this schema; with none, the
                // method goes straight to the erase.
                var elements = new FilteredElementCollector(doc)
                    .WherePasses(new ExtensibleStorageFilter(guidForCleaning)).ToList();
                if (elements.Any())
                {
                    foreach (var element in elements)
                    {
                        try
                        {
                            element.DeleteEntity(oldSchema);
                        }
                        catch (Exception e)
                        {
                            // ignored
                        }
                    }
                }

                // Runs whether or not the per-element deletions succeeded, and removes any
                // entities still attached along with the schema.
                doc.EraseSchemaAndAllEntities(oldSchema);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
