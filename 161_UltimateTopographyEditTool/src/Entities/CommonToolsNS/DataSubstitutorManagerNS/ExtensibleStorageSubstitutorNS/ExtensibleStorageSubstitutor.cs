/*
 * Rewrites extensible storage so that references to a source element point to a destination
 * element, and saves and restores an element's own entities. For substitution, each readable and
 * writable schema is taken in turn. Every element in the source document that carries the schema
 * has its entity read. String, ElementId and Entity fields are fetched through
 * Entity.Get<T>(string), closed by reflection for the field's container. Matching ids or unique-id
 * substrings are replaced, nested entities are searched recursively, and the entity is written
 * back. SaveEntities fills _savedEntities, and SetSavedEntities reads it, so SaveEntities has to
 * run first.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.ExtensibleStorageSubstitutorNS;
internal partial class ExtensibleStorageSubstitutor :IExtensibleStorageSubstitutor
{
    /// <summary>
    /// Entities captured by the last SaveEntities call; null until then.
    /// </summary>
    private List<Entity>? _savedEntities;

    public void SubstituteInStoragesWithRefrenceToElement(Element sourceElement, Element destinationElement)
    {
        // Ids and unique ids are compared within one document, and the collector searches only the
        // source document, so elements from different documents are left alone.
        if (!AreDocumentsEqual(sourceElement,destinationElement))
            return;

        var schemas = GetAllSchemas();

        SubstituteIdAndUniqueId(sourceElement, destinationElement, schemas);
    }

    public void DeleteAllEntities(Element elem)
    {
        foreach (var schema in GetAllSchemas())
        {
            // Only schemas this add-in can read and write are removed; entities of other schemas
            // stay on the element.
            elem.DeleteEntity(schema);
        }
    }

    private void SubstituteIdAndUniqueId(Element sourceElement, Element destinationElement, IList<Schema> schemas)
    {
        foreach (var schema in schemas)
        {
            var fieldsToCheck = GetFieldsToCheck(schema);

            // Schemas with no string, ElementId or Entity field are skipped before any collector
            // is run.
            if (!fieldsToCheck.Any())
                continue;

            var filter = new ExtensibleStorageFilter(schema.GUID);
            // The filter selects every element holding an entity of this schema, so references to
            // the source stored on any element are updated, not only those on the source itself.
            foreach (var element in new FilteredElementCollector(sourceElement.Document).WherePasses(filter).ToElements())
            {
                TryToSubsituteInElement(element, schema, fieldsToCheck, sourceElement, destinationElement);

            }
        }
    }

    private void TryToSubsituteInElement(Element element, Schema schema, IList<Field> fieldsToCheck,
        Element sourceElement, Element destinationElement)
    {
        var entity = element.GetEntity(schema);

        if (!IsEntityValid(entity))
            return;

        TryToSubstituteInEntity(entity, fieldsToCheck, sourceElement, destinationElement);

        // The entity is written back because the Set calls change only this in-memory entity.
        element.SetEntity(entity);
    }

    private void TryToSubstituteInEntity(Entity entity, IList<Field> fieldsToCheck, Element sourceElement, Element destinationElement)
    {
        foreach (var field in fieldsToCheck)
        {
            // A field pointing to a subschema that cannot be looked up is skipped.
            if (!CheckIsSubschemaExist(field))
                continue;

            // Picks the Entity.Get overload that takes only a field name; MadeGeneric then closes
            // it for this field's container.
            var method = entity.GetType().GetMethods().FirstOrDefault(x => x.Name.Equals("Get") && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.Equals(typeof(string)));

            if (method is not null)
            {
                var madeGenericMethod = MadeGeneric(method, field);
                var result = madeGenericMethod?.Invoke(entity, new object[] {field.FieldName});

                // Example: a simple string field yields a string and reaches the first case; an
                // array of ElementId yields IList<ElementId>. Map fields yield an IDictionary,
                // which matches no case, so map values are never changed.
                switch (result)
                {
                    case string stringValue:
                        TryToSubstituteStringValue(stringValue, sourceElement, destinationElement, entity, field);
                        break;

                    case IList<string> stringValues:
                        TryToSubstituteStringValues(stringValues, sourceElement, destinationElement, entity, field);
                        break;

                    case ElementId elementId:
                        TryToSubstituteElemIdValue(elementId, sourceElement, destinationElement, entity, field);
                        break;

                    case IList<ElementId> elementIds:
                        TryToSubstituteElemIdValues(elementIds, sourceElement, destinationElement, entity, field);
                        break;

                    case Entity entityVal:
                        TryToSubstituteEntityVal(entityVal, sourceElement,destinationElement, entity, field);
                        break;

                    case IList<Entity> entityVals:
                        TryToSubstituteEntityVals(entityVals, sourceElement,destinationElement, entity, field);
                        break;
                }
            }
        }
    }

    private bool CheckIsSubschemaExist(Field field)
    {
        // An empty subschema GUID means the field holds no nested entity, so there is nothing to
        // look up.
        if (field.SubSchemaGUID.Equals(Guid.Empty))
            return true;

        return Schema.Lookup(field.SubSchemaGUID) is not null;
    }

    /// <summary>
    /// Example: an Array field of ElementId closes Get as Get&lt;IList&lt;ElementId&gt;&gt;, and a
    /// Map field of string to int closes it as Get&lt;IDictionary&lt;string, int&gt;&gt;.
    /// </summary>
    /// <summary>
    /// The fields that can hold an element's id or unique id: strings, element ids and nested
    /// entities (whose own fields are checked in turn).
    /// </summary>
    private IList<Field> GetFieldsToCheck(Schema schema)
    {
        // Only the value type is tested, so array and map fields of these types are returned too.
        return schema.ListFields()
            .Where(x => x.ValueType == typeof(string) || x.ValueType == typeof(ElementId) || x.ValueType == typeof(Entity))
            .ToList();
    }

    private MethodInfo MadeGeneric(MethodInfo method, Field field)
    {
        // Example: a simple ElementId field closes Get as Get<ElementId>.
        switch (field.ContainerType)
        {
            // need for non-generic simple extensible storage (for instance Guid, bool...)
            case ContainerType.Simple:
                return method.MakeGenericMethod(field.ValueType);
            case ContainerType.Array:
                var genericValueListType = typeof(IList<>).MakeGenericType(field.ValueType);
                return method.MakeGenericMethod(genericValueListType);
            case ContainerType.Map:
                var genericDictType = typeof(IDictionary<,>).MakeGenericType(field.KeyType, field.ValueType);
                return method.MakeGenericMethod(genericDictType);
            default:
                // Any other container type throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void TryToSubstituteEntityVals(IList<Entity> entityVals, Element sourceElement, Element destinationElement,
        Entity entity,
        Field field)
    {
        foreach (var entityVal in entityVals)
        {
            var fieldsToChange = GetFieldsToCheck(entityVal.Schema);

            // An item with no candidate fields ends the method, so later items are not visited and
            // the list is not written back.
            if (!fieldsToChange.Any())
                return;

            TryToSubstituteInEntity(entityVal, fieldsToChange, sourceElement, destinationElement);
        }

        // Edits to the nested entities happen on the list items, so the whole list is set again.
        entity.Set(field, entityVals);
    }

    private void TryToSubstituteEntityVal(Entity entityVal, Element sourceElement, Element destinationElement,
        Entity entity,
        Field field)
    {
        var fieldsToChange = GetFieldsToCheck(entityVal.Schema);

        if (!fieldsToChange.Any())
            return;

        TryToSubstituteInEntity(entityVal, fieldsToChange, sourceElement, destinationElement);

        entity.Set(field, entityVal);
    }

    private void TryToSubstituteElemIdValues(IList<ElementId> elementIds, Element sourceElement,
        Element destinationElement,
        Entity entity, Field field)
    {
        bool ischanged = false;
        for (int index = 0; index < elementIds.Count; index++)
        {
            // Example: ids [5, 9, 5] with source 5 and destination 12 become [12, 9, 12] and are
            // written once.
            if (elementIds[index].Equals(sourceElement.Id))
            {
                ischanged = true;
                elementIds[index] = destinationElement.Id;
            }
        }

        // An unchanged list is not written back.
        if (!ischanged)
            return;

        entity.Set(field, elementIds);
    }

    private void TryToSubstituteElemIdValue(ElementId elemId, Element sourceElement, Element destinationElement,
        Entity entity,
        Field field)
    {
        if (!elemId.Equals(sourceElement.Id))
            return;

        entity.Set(field, destinationElement.Id);
    }

    private void TryToSubstituteStringValues(IList<string> stringValues, Element sourceElement,
        Element destinationElement, Entity entity,
        Field field)
    {
        bool isChanged = false;
        for (int index = 0; index < stringValues.Count; index++)
        {
            var value = stringValues[index];
            // Contains is a substring test, so a unique id embedded in a longer string is replaced
            // in place, along with every other occurrence.
            if (value.Contains(sourceElement.UniqueId))
            {
                isChanged = true;
                stringValues[index] = value.Replace(sourceElement.UniqueId, destinationElement.UniqueId);
            }
        }

        if (!isChanged)
            return;

        entity.Set(field, stringValues);
    }

    private void TryToSubstituteStringValue(string stringValue, Element sourceElement, Element destinationElement,
        Entity entity,
        Field field)
    {
        if (!stringValue.Contains(sourceElement.UniqueId))
            return;

        var newValue = stringValue.Replace(sourceElement.UniqueId, destinationElement.UniqueId);
        entity.Set(field, newValue);
    }

    public void SetSavedEntities(Element destinationElement)
    {
        // Throws if SaveEntities has not been called, because the list is still null.
        foreach (var entity in _savedEntities!)
        {
            if (!IsEntityValid(entity))
                continue;

            var newEntity = destinationElement.GetEntity(entity.Schema);

            // A saved entity is set only where the destination has no valid entity of that schema,
            // so existing destination data is kept.
            if (!IsEntityValid(newEntity))
            {
                destinationElement.SetEntity(entity);
            }
        }
    }

    public void SaveEntities(Element elem, IList<Guid> guidToIgnoreToCopy)
    {
        // Each call discards the previously saved list.
        _savedEntities = new List<Entity>();
        foreach (var schema in GetAllSchemas())
        {
            var entity = elem.GetEntity(schema);
            if (IsEntityValid(entity))
            {
                // Entities whose schema GUID is in the ignore list are not saved.
                if (!guidToIgnoreToCopy.Contains(entity.Schema.GUID))
                {
                    _savedEntities.Add(entity);
                }
            }
        }
    }

    private bool IsEntityValid(Entity? entity)
    {
        // The checks run in order, so IsValid is reached only for a non-null object that is still
        // valid.
        if (entity is not null)
            if (entity.IsValidObject)
                if (entity.IsValid())
                    if (entity.Schema is not null)
                        return true;

        return false;
    }

    private IList<Schema> GetAllSchemas()
    {
        // Schemas lacking read or write access for this add-in are never read, changed or deleted.
        return Schema.ListSchemas().Where(x => x.ReadAccessGranted() && x.WriteAccessGranted()).ToList();
    }

    private bool AreDocumentsEqual(Element sourceElement, Element destinationElement)
    {
        return sourceElement.Document.Equals(destinationElement.Document);
    }


}
