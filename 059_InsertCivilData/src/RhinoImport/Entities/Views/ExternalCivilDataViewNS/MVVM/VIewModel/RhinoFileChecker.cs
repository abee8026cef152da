/*
 * Reads a Rhino .3dm file and reports whether any id from a given list appears among the file's
 * visible objects that are not part of block definitions.
 */
namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel {
    using System.Collections.Generic;
    using System.Linq;
    using Rhino.FileIO;
    public class RhinoFileChecker {
        public string _filePath;
        public List<string> _RhinoIDs;
        public RhinoFileChecker(string filePath, List<string> RhinoIDs) {
            _filePath = filePath;
            _RhinoIDs = RhinoIDs;
        }
        /// <summary>
        /// The file's ids go into a HashSet so each lookup is constant time, and an empty id list
        /// returns false. The file is read again on every call.
        /// </summary>
        public bool HasBeenLoaded() {
            var list = GetRhinoIDs();
            HashSet<string> hasherRhinoObjects = new HashSet<string>(list);
            var has = _RhinoIDs.Any(hasherRhinoObjects.Contains);
            return has;
        }

        private List<string> GetRhinoIDs() {
            List<string> rhinoIds = new List<string>();
            using(var file = File3dm.Read(_filePath)) {
                foreach(File3dmObject obj in file.Objects.Where(x => !x.Attributes.IsInstanceDefinitionObject && x.Attributes.Visible)) {
                    if(!obj.Attributes.Visible) {
                        continue;
                    }
                    rhinoIds.Add(obj.Id.ToString());
                }
            }

            return rhinoIds;
        }
    }
}
