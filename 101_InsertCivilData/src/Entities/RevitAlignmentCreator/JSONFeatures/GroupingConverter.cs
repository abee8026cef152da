/*
 * Newtonsoft converter that writes an object's non-null properties, nesting GroupAttribute-tagged
 * ones under objects keyed by their group name, and reads that layout back by reflection. When
 * reading, a "type" property is set directly, and a group named string, float64, bool or enum has
 * its members set as flat properties. Any other key is scanned as a nested object whose properties
 * are either further objects, read recursively, or generic lists of curves, where each element's
 * "type" field picks the concrete curve class. Every instance is built through a public
 * parameterless constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures
{
    internal class GroupingConverter : JsonConverter
    {
        public GroupingConverter()
        {
        }
        public override bool CanRead => true;
        /// <summary>
        /// Enums are written as integers and untagged properties go at the top level; for example a
        /// string-tagged name ends up as {"string": {"name": ...}}.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var finTokens = new JObject();
            foreach (var property in value.GetType().GetProperties())
            {
                var simpleValue = property.GetValue(value);
                if (simpleValue != null)
                {
                    if (property.PropertyType.IsEnum is true)
                        simpleValue = Convert.ToInt32(simpleValue);
                    var token = JToken.FromObject(simpleValue);
                    if (property.GetCustomAttribute<GroupAttribute>() is GroupAttribute group)
                    {
                        // The group object is created on the first property of that group and
                        // reused for the rest.
                        var objectToken = (JObject)finTokens[group.Name];
                        if (objectToken is null)
                        {
                            objectToken = new JObject();
                            finTokens.Add(group.Name, objectToken);
                        }
                        objectToken.Add(property.Name, token);
                    }
                    else
                        finTokens.Add(property.Name, token);
                }
            }
            finTokens.WriteTo(writer);
        }
        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            // Expects the reader before or at the object's StartObject and returns at its matching
            // EndObject, which is how nested calls hand control back.
            var finInstance = CreateInstance(objectType);
            while (reader.Read())
            {
                if (reader.TokenType.Equals(JsonToken.EndObject))
                    return finInstance;
                if (reader.TokenType.Equals(JsonToken.PropertyName))
                    ReadProperties(finInstance, reader, serializer, objectType);
            }
            return finInstance;
        }
        private object? ReadArray(JsonReader reader, JsonSerializer serializer, Type objectType)
        {
            var finInstance = CreateInstance(objectType);
            while (reader.Read())
            {
                if (reader.TokenType.Equals(JsonToken.EndArray))
                    return finInstance;
                if (reader.TokenType.Equals(JsonToken.StartObject))
                {
                    // Each element is loaded whole and re-read from its text so that its "type"
                    // field can choose the target class before any property is set.
                    var token = JToken.Load (reader);
                    var type = GetCurveType(token);
                    var jsonReader = new JsonTextReader(new StringReader(token.ToString()));
                    var instance = ReadJson(jsonReader, type, null, serializer);
                    AddToArray(finInstance, instance);
                }
            }
            return finInstance;
        }
        private Type? GetCurveType(JToken tocken)
        {
            switch (tocken["type"]?.ToString())
            {
                case "LINE":
                    return typeof(JSONClasses.JSONLine);
                case "CIRCULAR_ARC":
                    return typeof(JSONClasses.JSONCircle);
                case "VERTICAL":
                    return typeof(JSONClasses.JSONVerticalCurve);
                case "SPIRAL":
                    return typeof(JSONClasses.JSONSpiral);
            }
            return null;
        }
        private void AddToArray(object instance, object arrayObject)
        {
            // The list type must expose a public Add method taking one argument, as List<T> does.
            instance.GetType().GetMethod("Add").Invoke(instance, new object[] { arrayObject });
        }
        private void ReadProperties(object? instance, JsonReader reader, JsonSerializer serializer, Type objectType)
        {
            var readerValue = reader.Value?.ToString() ?? string.Empty;
            // The token's value here is the property name, which picks one of three read paths.
            if (GetSimpleValueType(readerValue))
            {
                SetSimpleValue(instance, reader);
                return;
            }
            var groupType = GetGroupValueType(readerValue);
            if(groupType != default)
            {
                ReadSimpleTypeValues(instance, reader, groupType, objectType);
                return;
            }
            ReadComplProperty(instance, reader, objectType, serializer);
        }
        private void SetSimpleValue(object instance, JsonReader reader)
        {
            var propertyName = reader.Value;
            var property = GetPropertyByName(propertyName, instance.GetType());
            // Advances from the property name to its value token.
            reader.Read();
            property.SetValue(instance, reader.Value);
        }
        private bool GetSimpleValueType(string readerValue)
        {
            if (readerValue == "type")
                return true;
            return false;
        }
        private void ReadComplProperty(object? instance, JsonReader reader, Type? objectType, JsonSerializer serializer)
        {
            // The group key itself is not checked: this loop matches the names inside the nested
            // object against properties of objectType and stops at that object's EndObject.
            while (reader.Read())
            {
                if (reader.TokenType.Equals(JsonToken.EndObject))
                    return;
                if (reader.TokenType.Equals(JsonToken.PropertyName))
                {
                    var propertyName = reader.Value;
                    var property = GetPropertyByName(propertyName, objectType);
                    if(property != null)
                    {
                        // Any generic property type is treated as a list of curves read from a
                        // JSON array.
                        if (property.PropertyType.IsGenericType == true)
                        {
                            var list = ReadArray(reader, serializer, property.PropertyType);
                            property.SetValue(instance, list);
                        }
                        else
                        {
                            var inner = ReadJson(reader, property.PropertyType, null, serializer);
                            property.SetValue(instance, inner);
                        }
        
                    }
                }
            }
        }
        private PropertyInfo? GetPropertyByName(object propertyName, Type? objectType)
        {
            // Matches by exact, case-sensitive name; returns null when no property has that name.
            return objectType.GetProperties().FirstOrDefault(x => x.Name.Equals(propertyName));
        }
        private void ReadSimpleTypeValues(object? instance, JsonReader reader, Type simpleValueType, Type? objectType)
        {
            while (reader.Read())
            {
                if (reader.TokenType.Equals(JsonToken.EndObject))
                    return;
                if (reader.TokenType.Equals(JsonToken.PropertyName))
                {
                    var propertyName = reader.Value?.ToString() ?? string.Empty;
                    var property = GetPropertyByName(propertyName, objectType);
                    if (property != null)
                    {
                        reader.Read();
                        // Enum members arrive as integers and are converted back to the property's
                        // enum type.
                        if (property.PropertyType.IsEnum)
                        {
                            var intValue = Convert.ToInt32(reader.Value);
                            property.SetValue(instance, Enum.ToObject(property.PropertyType, intValue));
                        }
                        else if (simpleValueType == typeof(double) && reader.Value is long)
                            property.SetValue(instance, Convert.ToDouble(reader.Value));
                        else
                            property.SetValue(instance, reader.Value);
                    }
                }
            }
        }
        private Type? GetGroupValueType(string readerValue)
        {
            switch (readerValue)
            {
                case "string":
                    return typeof(string);
                case "float64":
                    return typeof(double);
                case "bool":
                    return typeof(bool);
                case "enum":
                    return typeof(int);
                default: return null;
            }
        }
        private PropertyInfo? GetPropertyByNameAndType(Type? objectType, object propertyName, Type type)
        {
            return objectType.GetProperties().FirstOrDefault(x => x.PropertyType == type && x.Name.Equals(propertyName));
        }
        private object? CreateInstance(Type objectType)
        {
            // Only public parameterless constructors are found.
            return objectType.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
        }
        /// <summary>
        /// Json.NET still uses a converter applied through JsonConverterAttribute on a class, so
        /// false only keeps it from being picked up for other types.
        /// </summary>
        public override bool CanConvert(Type objectType)//Not use default write and read, we use our own realization of writer and reader
        {
            return false;
        }
    }
}
