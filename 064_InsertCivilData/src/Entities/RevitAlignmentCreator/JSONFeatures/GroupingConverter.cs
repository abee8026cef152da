/*
 * A Json.NET converter that writes an object's properties nested under group keys chosen by
 * GroupAttribute, and reads that layout back through reflection. WriteJson skips null properties,
 * writes enums as integers and puts ungrouped properties at the top level. ReadJson creates the
 * target through its parameterless constructor, assigns the "type" key directly and reads simple
 * groups (string, float64, bool, enum) into properties of the same name. It treats any other key
 * as a nested object and reads it recursively; generic-typed properties are read as curve arrays
 * whose element class comes from each item's type field. Because CanConvert returns false, the
 * converter applies only where a class names it in a JsonConverter attribute.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;
using InsertCivilData.Properties;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures
{
    /// <summary>
    /// Maps each JsonGroupType to the JSON key under which WriteJson nests the marked property; an
    /// unmapped enum value throws from the constructor.
    /// </summary>
    internal class GroupAttribute : Attribute
    {
        public GroupAttribute(JsonGroupType type)
        {
            Name = GetName(type);
        }

        public string Name { get; set; }

        private string GetName(JsonGroupType type)
        {
            switch (type)
            {
                case JsonGroupType.String:
                    return Names.txt_String_group;

                case JsonGroupType.Bool:
                    return Names.txt_Bool_group;

                case JsonGroupType.Float64:
                    return Names.txt_Float64_group;

                case JsonGroupType.Enum:
                    return Names.txt_Enum_group;

                case JsonGroupType.ParamRange:
                    return Names.txt_ParamRange_group;

                case JsonGroupType.CurveGeometry:
                    return Names.txt_CurveGeometry_group;

                case JsonGroupType.Point2D:
                    return Names.txt_Point2D;

                case JsonGroupType.Vector2D:
                    return Names.txt_Vector2D;

                case JsonGroupType.Curves:
                    return Names.txt_Curves;

                case JsonGroupType.AECAlignmentData:
                    return Names.txt_AECAlignmentData;

                case JsonGroupType.Alignment:
                    return Names.txt_Alignment;

                case JsonGroupType.HorizontalCurveGeometry:
                    return Names.txt_HorizontalCurveGeometry;

                case JsonGroupType.VerticalCurveGeometry:
                    return Names.txt_VerticalCurveGeometry;

                case JsonGroupType.Spirals:
                    return Names.txt_Spirals_group;

                case JsonGroupType.GeneralTransform:
                    return Names.txt_GeneralTransform;

                case JsonGroupType.Point3D:
                    return Names.txt_Point3D;

                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }

    internal class GroupingConverter : JsonConverter
    {
        public GroupingConverter()
        {
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject jsonItem = new JObject();
            // Null values are skipped entirely, so on reading they stay at whatever the
            // parameterless constructor set, for example 0.3048 for
            // AecAlignmentData.CoordSysUnitScaleToMeter.
            foreach (PropertyInfo property in value.GetType().GetProperties())
            {
                object propertyValue = property.GetValue(value);
                if (propertyValue != null)
                {
                    // Enums go out as their integer value; ReadSimpleTypeValues turns the integer
                    // back into the enum with Enum.ToObject.
                    if (property.PropertyType.IsEnum) propertyValue = Convert.ToInt32(propertyValue);

                    JToken valueToken = JToken.FromObject(propertyValue);
                    GroupAttribute groupAttribute = property.GetCustomAttribute<GroupAttribute>();
                    if (groupAttribute != null)
                    {
                        // The first property of a group creates the group object and later ones
                        // are appended to it, so CoreComponent's name, guid and description all
                        // end up in one string-group object.
                        JObject subObject = (JObject)jsonItem[groupAttribute.Name];
                        if (subObject == null)
                        {
                            subObject = new JObject();
                            jsonItem.Add(groupAttribute.Name, subObject);
                        }

                        subObject.Add(property.Name, valueToken);
                    }
                    else
                    {
                        jsonItem.Add(property.Name, valueToken);
                    }
                }
            }

            jsonItem.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            object instance = CreateInstance(objectType);
            while (reader.Read())
            {
                // Nested objects are consumed completely by the helper methods below, so the
                // EndObject reached here closes the object this call started on.
                if (reader.TokenType.Equals(JsonToken.EndObject)) return instance;
                if (reader.TokenType.Equals(JsonToken.PropertyName))
                    ReadProperties(instance, reader, serializer, objectType);
            }

            return instance;
        }

        /// <summary>
        /// Entered with the reader on the property name, so the first Read reaches StartArray,
        /// which is passed over. The collection (for example List&lt;JSONCurve&gt;) is created
        /// empty and each element object is read separately.
        /// </summary>
        private object ReadArray(JsonReader reader, JsonSerializer serializer, Type objectType)
        {
            object instance = CreateInstance(objectType);
            while (reader.Read())
            {
                if (reader.TokenType.Equals(JsonToken.EndArray)) return instance;
                if (reader.TokenType.Equals(JsonToken.StartObject))
                {
                    JToken tocken = JToken.Load(reader);
                    Type curveType = GetCurveType(tocken);
                    // Re-reading the element from its own text gives ReadJson a reader whose first
                    // Read lands on that element's StartObject, independent of where the outer
                    // reader stands.
                    JsonTextReader curveReader = new JsonTextReader(new StringReader(tocken.ToString()));
                    object arrayItem = ReadJson(curveReader, curveType, null, serializer);
                    AddToArray(instance, arrayItem);
                }
            }

            return instance;
        }

        /// <summary>
        /// Only the four type names mapped here give an element class; a missing or unknown type
        /// yields null, and such an element cannot be created by ReadJson.
        /// </summary>
        private Type GetCurveType(JToken tocken)
        {
            string typeName = tocken[Names.txt_type]?.ToString();
            if (typeName == null) return null;

            if (typeName == Names.txt_line)
                return typeof(JSONLine);
            if (typeName == Names.txt_arc)
                return typeof(JSONCircle);
            if (typeName == Names.txt_verticalArc)
                return typeof(JSONVerticalCurve);
            if (typeName == Names.txt_spiral)
                return typeof(JSONSpiral);

            return null;
        }


        /// <summary>
        /// Calls, by reflection, the public method named by Names.txt_Add_1 on the collection,
        /// passing the element as the only argument.
        /// </summary>
        private void AddToArray(object instance, object arrayObject)
        {
            instance.GetType().GetMethod(Names.txt_Add_1).Invoke(instance, new[] { arrayObject });
        }

        /// <summary>
        /// Decides by key name: the type key is assigned directly, the four simple group keys are
        /// read as flat values, and every other key is read as a nested structure.
        /// </summary>
        private void ReadProperties(object instance, JsonReader reader, JsonSerializer serializer, Type objectType)
        {
            string readerValue = reader.Value?.ToString() ?? string.Empty;
            if (GetSimpleValueType(readerValue))
            {
                SetSimpleValue(instance, reader);
                return;
            }

            Type simpleValueType = GetGroupValueType(readerValue);
            if (simpleValueType != null)
            {
                ReadSimpleTypeValues(instance, reader, simpleValueType, objectType);
                return;
            }


            ReadComplProperty(instance, reader, objectType, serializer);
        }

        /// <summary>
        /// The class being read must declare a property whose name exactly matches the key, and
        /// that property must accept the raw value the reader produced.
        /// </summary>
        private void SetSimpleValue(object instance, JsonReader reader)
        {
            object propertyName = reader.Value;
            PropertyInfo property = GetPropertyByName(propertyName, instance.GetType());
            reader.Read();
            property.SetValue(instance, reader.Value);
        }

        private bool GetSimpleValueType(string readerValue)
        {
            if (readerValue == Names.txt_type) return true;
            return false;
        }

        /// <summary>
        /// Members of the nested object are looked up on objectType and set on the same instance.
        /// This mirrors WriteJson, which nests a class's own properties under group keys, so the
        /// group object is flattened back into them. Keys that match no property are passed over.
        /// </summary>
        private void ReadComplProperty(object instance, JsonReader reader, Type objectType, JsonSerializer serializer)
        {
            while (reader.Read())
            {
                if (reader.TokenType.Equals(JsonToken.EndObject)) return;
                if (reader.TokenType.Equals(JsonToken.PropertyName))
                {
                    object propertyName = reader.Value;
                    PropertyInfo property = GetPropertyByName(propertyName, objectType);
                    if (property != null)
                    {
                        // Generic property types such as List<JSONCurve> are read as arrays. Any
                        // other type, such as Range or CurveGeometry, is read through ReadJson,
                        // whose first Read moves from the property name onto the value's
                        // StartObject.
                        if (property.PropertyType.IsGenericType)
                        {
                            object arrayObject = ReadArray(reader, serializer, property.PropertyType);
                            property.SetValue(instance, arrayObject);
                        }
                        else
                        {
                            object propertyValue = ReadJson(reader, property.PropertyType, null, serializer);
                            property.SetValue(instance, propertyValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive, and the result is null when no public property
        /// has that name.
        /// </summary>
        private PropertyInfo GetPropertyByName(object propertyName, Type objectType)
        {
            return objectType.GetProperties().FirstOrDefault(x => x.Name.Equals(propertyName));
        }

        /// <summary>
        /// Numbers arrive as double or long from the reader; a whole number in the float64 group is
        /// converted to double, any other value is assigned unconverted.
        /// </summary>
        private void ReadSimpleTypeValues(object instance, JsonReader reader, Type simpleValueType, Type objectType)
        {
            while (reader.Read())
            {
                // The EndObject here closes the group object, so control returns to ReadJson,
                // which carries on with the parent's next key.
                if (reader.TokenType.Equals(JsonToken.EndObject)) return;
                if (reader.TokenType.Equals(JsonToken.PropertyName))
                {
                    string propertyName = reader.Value?.ToString() ?? string.Empty;
                    PropertyInfo property = GetPropertyByName(propertyName, objectType);
                    if (property != null)
                    {
                        reader.Read();
                        if (property.PropertyType.IsEnum)
                        {
                            // Enums were written as integers, and the reader returns them as long.
                            // For example, a stored 2 is narrowed to int and becomes the enum
                            // member whose value is 2.
                            int index = Convert.ToInt32(reader.Value);
                            property.SetValue(instance, Enum.ToObject(property.PropertyType, index));
                        }
                        else if (simpleValueType == typeof(double) && reader.Value is long)
                        {
                            // A float64 value written without a fraction, such as 100, comes back
                            // as a boxed long. It is stored as 100.0, because a boxed long cannot
                            // be assigned to a double? property.
                            property.SetValue(instance, Convert.ToDouble(reader.Value));
                        }
                        else
                        {
                            // The property type must accept the reader's runtime type as it
                            // stands: string, bool or double.
                            property.SetValue(instance, reader.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only these four keys count as simple groups. ParamRange, CurveGeometry, Curves and the
        /// other group keys return null and are read as nested objects.
        /// </summary>
        private Type GetGroupValueType(string readerValue)
        {
            if (readerValue == Names.txt_String_group) return typeof(string);
            if (readerValue == Names.txt_Float64_group) return typeof(double);
            if (readerValue == Names.txt_Bool_group) return typeof(bool);
            if (readerValue == Names.txt_Enum_group) return typeof(int);

            return null;
        }

        private PropertyInfo GetPropertyByNameAndType(Type objectType, object propertyName, Type type)
        {
            return objectType.GetProperties().FirstOrDefault(x => x.PropertyType == type && x.Name.Equals(propertyName));
        }

        /// <summary>
        /// Requires a public parameterless constructor, which is why each class serialized through
        /// this converter declares one.
        /// </summary>
        private object CreateInstance(Type objectType)
        {
            return objectType.GetConstructor(Type.EmptyTypes).Invoke(new object[0]);
        }

        /// <summary>
        /// A converter named in a JsonConverter attribute is used without consulting CanConvert, so
        /// returning false only keeps the converter from being picked up for other types.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return false;
        }

        public override bool CanRead
        {
            get { return true; }
        }
    }
}
