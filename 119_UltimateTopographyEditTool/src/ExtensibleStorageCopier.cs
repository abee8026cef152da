/*
 * Redirects references stored in extensible storage from an old element to a new one in the same
 * document, and keeps a snapshot of an element's entities so they can be applied to an element
 * later. CopyExtensibleData takes every schema with a non-empty VendorId, finds its string,
 * ElementId and Entity fields, collects every element carrying that schema, and reads each field
 * by invoking the generic Entity.Get<T>(string) through reflection. Matching ElementIds are
 * swapped for the new Id, and strings have the old UniqueId replaced with the new one.
 * Sub-entities are handled recursively before everything is written back with Set and SetEntity.
 * CollectPendingEntities fills the snapshot, and ClearElement reads it, so the collect call must
 * come first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ExtensibleStorageCopier : IElementRemover
{
    /// <summary>
    /// Snapshot of valid entities taken by CollectPendingEntities; it stays null until that method
    /// runs.
    /// </summary>
    private List<Entity> _coords;

    public ExtensibleStorageCopier()
    {
    }

    public void CopyExtensibleData(Element oldElement, Element newElement)
    {
        // ElementIds only mean something inside one document, so nothing is touched when the two
        // elements live in different documents.
        if (!CanUpdateReferences(oldElement, newElement))
            return;
        var entities = GetEntitySchemas();
        UpdateInternalReferences(oldElement, newElement, entities);
    }

    public void DeleteExtensibleData(Element elementWithReferences)
    {
        // Deletes the entity of every vendor-tagged schema, whether or not the element carries
        // one.
        foreach (var entity in GetEntitySchemas()) elementWithReferences.DeleteEntity(entity);
    }

    private void UpdateInternalReferences(Element oldElement, Element newElement, IList<Schema> schemas)
    {
        foreach (var schema in schemas)
        {
            var fields = GetFieldsOfInternalReferences(schema);
            // Schemas with no string, ElementId or Entity field cannot hold a reference, so the
            // document is not queried for them.
            if (!fields.Any())
                continue;
            // The filter collects every element holding an entity of this schema; oldElement's
            // document is searched, which the earlier check made equal to newElement's.
            var filter = new ExtensibleStorageFilter(schema.GUID);
            foreach (var element in new FilteredElementCollector(oldElement.Document).WherePasses(filter)
                         .ToElements())
                UpdateInternalReferences(element, schema, fields, oldElement, newElement);
        }
    }

    private IList<Field> GetFieldsOfInternalReferences(Schema schema)
    {
        var allFields = schema.ListFields();
        var list = new List<Field>();
        foreach (var field in allFields)
        {
            var valueType = field.ValueType;
            // For Array and Map fields ValueType is the element or value type, so an array of
            // ElementId also qualifies; map keys are not examined.
            if (valueType == typeof(string) || valueType == typeof(ElementId) || valueType == typeof(Entity))
                list.Add(field);
        }

        return list;
    }

    private void UpdateInternalReferences(Element elementWithReferences, Schema schema, IList<Field> fields,
        Element oldElement, Element newElement)
    {
        // The entity is read, edited in memory by the overloads below, and only stored again by
        // SetEntity; it is written back even when no field changed.
        var entity = elementWithReferences.GetEntity(schema);
        if (!IsEntityValid(entity))
            return;
        UpdateInternalReferences(entity, fields, oldElement, newElement);
        elementWithReferences.SetEntity(entity);
    }

    private void UpdateInternalReferences(Entity entity, IList<Field> fields, Element oldElement, Element newElement)
    {
        // Fields whose sub-schema GUID is not registered are skipped.
        foreach (var field in from field in fields where IsFieldValid(field) select field)
        {
            // The type argument of Get depends on each field at run time, so the
            // one-string-parameter generic Get definition is found by reflection and closed per
            // field.
            var inputParameter = entity.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(methodInfo => methodInfo.Name == "Get" && methodInfo.IsGenericMethodDefinition &&
                                              methodInfo.GetParameters().Length == 1 &&
                                              methodInfo.GetParameters()[0].ParameterType == typeof(string));
            if (!(inputParameter is null))
            {
                var method = GetGenericMethod(inputParameter, field);
                // Returned values are dispatched on their runtime type; map results (IDictionary)
                // match no branch, so map fields are left unchanged.
                var obj = method?.Invoke(entity, new object[] { field.FieldName });
                if (obj is string stringData)
                    UpdateInternalReferences(stringData, oldElement, newElement, entity, field);
                else if (obj is IList<string> stringsData)
                    UpdateInternalReferences(stringsData, oldElement, newElement, entity, field);
                else if (obj is ElementId elementIdData)
                    UpdateInternalReferences(elementIdData, oldElement, newElement, entity, field);
                else if (obj is IList<ElementId> elementIdsData)
                    UpdateInternalReferences(elementIdsData, oldElement, newElement, entity, field);
                else if (obj is Entity entityData)
                    UpdateInternalReferences(entityData, oldElement, newElement, entity, field);
                else if (obj is IList<Entity> entitysData)
                    UpdateInternalReferences(entitysData, oldElement, newElement, entity, field);
            }
        }
    }

    private bool IsFieldValid(Field field)
    {
        // An empty sub-schema GUID means the field holds a plain value rather than an entity, so
        // no lookup is needed.
        if (field.SubSchemaGUID.Equals(Guid.Empty))
            return true;

        var schema = Schema.Lookup(field.SubSchemaGUID);
        return schema != null;
    }

    private MethodInfo GetGenericMethod(MethodInfo methodInfo, Field field)
    {
        // Picks the closed type for Get: Simple uses ValueType, Array uses IList<ValueType> and
        // Map uses IDictionary<KeyType, ValueType>. For example, an array field of ElementId
        // becomes Get<IList<ElementId>>.
        switch (field.ContainerType)
        {
            case ContainerType.Simple:
                return methodInfo.MakeGenericMethod(field.ValueType);
            case ContainerType.Array:
                {
                    var listType = typeof(IList<>).MakeGenericType(field.ValueType);
                    return methodInfo.MakeGenericMethod(listType);
                }
            case ContainerType.Map:
                {
                    var dictionaryValueType =
                        typeof(IDictionary<,>).MakeGenericType(field.KeyType, field.ValueType);
                    return methodInfo.MakeGenericMethod(dictionaryValueType);
                }
            default:
                // Any container type other than the three handled above throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void UpdateInternalReferences(IList<Entity> entitys, Element oldElement, Element newElement,
        Entity thisEntity, Field field)
    {
        // Each sub-entity is edited in place and the whole list is then stored. If a sub-entity's
        // schema has no candidate field, the method returns at once, skipping the remaining
        // entries and the write-back.
        foreach (var entity in entitys)
        {
            var fields = GetFieldsOfInternalReferences(entity.Schema);
            if (!fields.Any())
                return;
            UpdateInternalReferences(entity, fields, oldElement, newElement);
        }

        thisEntity.Set(field, entitys);
    }

    private void UpdateInternalReferences(Entity entityData, Element oldElement, Element newElement,
        Entity thisEntity, Field field)
    {
        // Sub-entities without candidate fields are left alone; otherwise they are updated
        // recursively and stored back into the parent field.
        var fields = GetFieldsOfInternalReferences(entityData.Schema);
        if (!fields.Any())
            return;
        UpdateInternalReferences(entityData, fields, oldElement, newElement);
        thisEntity.Set(field, entityData);
    }

    private void UpdateInternalReferences(
        IList<ElementId> ids,
        Element oldElement,
        Element newElement,
        Entity thisEntity,
        Field field)
    {
        var hasId = false;
        // Every matching slot is replaced: [A, old, B, old] becomes [A, new, B, new]. The list is
        // written back only when at least one slot matched.
        for (var i = 0; i < ids.Count; i++)
        {
            if (ids[i].Equals(oldElement.Id))
            {
                hasId = true;
                ids[i] = newElement.Id;
            }
        }

        if (!hasId)
            return;
        thisEntity.Set(field, ids);
    }

    private void UpdateInternalReferences(ElementId id, Element oldElement, Element newElement, Entity thisEntity,
        Field field)
    {
        // A single id is replaced only on an exact match with the old element's Id.
        if (!id.Equals(oldElement.Id))
            return;
        thisEntity.Set(field, newElement.Id);
    }

    private void UpdateInternalReferences(IList<string> datas, Element oldElement, Element newElement,
        Entity thisEntity, Field field)
    {
        var hasId = false;
        for (var i = 0; i < datas.Count; i++)
        {
            var data = datas[i];
            // Matching is by substring, and Replace changes every occurrence, so "x;old;old"
            // becomes "x;new;new".
            if (data.Contains(oldElement.UniqueId))
            {
                hasId = true;
                datas[i] = data.Replace(oldElement.UniqueId, newElement.UniqueId);
            }
        }

        if (!hasId)
            return;
        thisEntity.Set(field, datas);
    }

    private void UpdateInternalReferences(string data, Element oldElement, Element newElement, Entity thisEntity,
        Field field)
    {
        // Strings that do not contain the old UniqueId are not rewritten.
        if (!data.Contains(oldElement.UniqueId))
            return;
        var str = data.Replace(oldElement.UniqueId, newElement.UniqueId);
        thisEntity.Set(field, str);
    }

    public void ClearElement(Element element)
    {
        foreach (var coord in _coords)
        {
            if (!IsEntityValid(coord))
                continue;
            // The snapshot entity is set only when the target has no valid entity of that schema,
            // so existing data on the target is never overwritten.
            var schemaGuidWithCoords = element.GetEntity(coord.Schema);
            if (!IsEntityValid(schemaGuidWithCoords))
                element.SetEntity(coord);
        }
    }

    public void CollectPendingEntities(Element element, IList<Guid> ignoreSchems)
    {
        // A new list is created on each call, so the snapshot replaces any earlier one; schemas
        // listed in ignoreSchems are left out.
        _coords = new List<Entity>();
        var schemas = GetEntitySchemas();
        foreach (var schema in schemas)
        {
            var entity = element.GetEntity(schema);
            if (!IsEntityValid(entity) || ignoreSchems.Contains(entity.Schema.GUID))
                continue;
            _coords.Add(entity);
        }
    }

    private bool IsEntityValid(Entity coord)
    {
        // The null check runs first so the later property and method calls are never made on null.
        return !(coord is null) && coord.IsValidObject && coord.IsValid() && !(coord.Schema is null);
    }

    private IList<Schema> GetEntitySchemas()
    {
        // Schema.ListSchemas returns every schema loaded in the session; those with a null or
        // empty VendorId are excluded from every operation here.
        return Schema.ListSchemas().Where(schema => !string.IsNullOrEmpty(schema.VendorId)).ToList();
    }

    private bool CanUpdateReferences(Element oldElement, Element newElement)
    {
        return oldElement.Document.Equals(newElement.Document);
    }
}
