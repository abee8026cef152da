/*
 * Deep-copies a list by round-tripping it through System.Text.Json. Preserve reference handling
 * keeps shared and cyclic references inside the copy, and only serialisable public properties
 * survive.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RhinoImport.Common
{
    public static class ExtensionMethods
    {
        public static List<T> DeepCopy <T>(List<T> list)
        {
            var options = new JsonSerializerOptions()
            {
                MaxDepth = 100,
                ReferenceHandler = ReferenceHandler.Preserve
            };
            string str = System.Text.Json.JsonSerializer.Serialize(list, options);
            return System.Text.Json.JsonSerializer.Deserialize<List<T>>(str, options);
        }
    }
}
