/*
 * Makes sure Revit's per-user keyboard shortcut file binds the sketch-finish command to Ctrl+Alt+5
 * and the aligned-paste command to Ctrl+Alt+6, then triggers those commands by simulating the key
 * chords. Init builds the file path from the running Revit version. When the file exists, Init
 * removes both chords from every command, appends them to their targets and saves; when the file
 * is missing or that edit fails, it copies a default file from resources into the folder.
 * DoShortcutsExist checks the bindings without editing them. Both methods set _shortcutFilePath,
 * which the file helpers then read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.PressKeyNS;
using InsertCivilData.Entities.ResourceFactoryNS;
using System.Xml;
using System.IO;

namespace InsertCivilData.Entities.TopoExploderNS.TopoSplitterNS.ShortcutManagerNS
{
    //id paste cur = "ID_EDIT_PASTE_ALIGNED"
    //id finish = "ID_FINISH_SKETCH"
    class ShortcutManager : IShortcutManager
    {
        private readonly IResourceFactory _resourceFactory;
        private readonly IPressKey _pressKey;
        private const string InterPath = "\\AppData\\Roaming\\Autodesk\\Revit\\Autodesk Revit ";
        private const string ShortcutFileName = "KeyboardShortcuts.xml";
        const string FinishShortcut = "Ctrl+Alt+5";
        const string PasteCurrentShortcut = "Ctrl+Alt+6";
        const string CommandIdFinish = "ID_FINISH_SKETCH";
        const string CommandIdPasteCurrent = "ID_EDIT_PASTE_ALIGNED";
        string _shortcutFilePath;

        /// <summary>
        /// Pairs each command id with its chord; Init, DoShortcutsExist, Paste and Finish all read
        /// these same two entries, so changing a chord here changes both the file and the keys that
        /// are sent.
        /// </summary>
        private Dictionary<string, string> _idToValueDictionary = new Dictionary<string, string>
        {
            {CommandIdFinish, FinishShortcut},
            {CommandIdPasteCurrent, PasteCurrentShortcut}
        };
        
        public ShortcutManager(IResourceFactory resourceFactory, IPressKey pressKey)
        {
            _resourceFactory = resourceFactory;
            _pressKey = pressKey;
        }

        public void Init(UIControlledApplication uiControlledApplication)
        {
            var versionNumber = uiControlledApplication.ControlledApplication.VersionNumber;
            _shortcutFilePath = GetShortcutFilePath(versionNumber);

            if (CheckIsShortcutFileExist())
            {
                if (!CheckShortcuts())
                {
                    CopyDefaultShortcutFile(_shortcutFilePath);
                }
            }
            else
            {
                CopyDefaultShortcutFile(_shortcutFilePath);
            }
        }

        private string GetShortcutFilePath(string versionNumber)
        {
            // Example: with version "2022" the path is the user profile folder followed by
            // \AppData\Roaming\Autodesk\Revit\Autodesk Revit 2022\KeyboardShortcuts.xml.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + InterPath + versionNumber + "\\" + ShortcutFileName;
        }
        
        private bool CheckIsShortcutFileExist()
        {
            return File.Exists(_shortcutFilePath);
        }

        private bool CheckShortcuts()
        {
            // Returns false without saving when the file cannot be loaded, holds no nodes, or
            // lacks either command; Init then replaces the file with the default one.
            var doc = GetXmlDoc();
            if (doc == null) return false;
            var allNodes = GetAllNodes(doc);
            if (!allNodes.Any()) return false;
            // Removing the chords from every command first keeps them from staying bound
            // elsewhere, and stops repeated runs from appending a second copy to the target.
            DeleteCurrentRepeatedShortcuts(allNodes);
            if (!SetNewShortCuts(allNodes)) return false;
            doc.Save(_shortcutFilePath);
            return true;
        }



        private bool SetNewShortCuts(IList<XmlNode> allNodes)
        {
            foreach (var item in _idToValueDictionary)
            {
                if (!SetShortcutValueToNodeById(allNodes, item.Key, item.Value))
                {
                    return false;
                }
            }

            return true;
        }

        private bool SetShortcutValueToNodeById(IList<XmlNode> allNodes, string commandId, string shortcutValue)
        {
            // Matches on the exact CommandId text, and only the first matching node is changed.
            var targetNode = allNodes.FirstOrDefault(x => x?.Attributes?["CommandId"]?.Value.Equals(commandId) == true);
            if (targetNode == null)
            {
                return false;
            }
            var value = targetNode.Attributes?["Shortcuts"]?.Value ?? string.Empty;
            if (!(targetNode is XmlElement targetNodeElement))
            {
                return false;
            }
            // Example: "Ctrl+V" becomes "Ctrl+V#Ctrl+Alt+6", while an empty value, or one made
            // only of '#' separators, becomes just "Ctrl+Alt+6".
            var pakedValue = value.Split('#').ToList().Any(x => !string.IsNullOrEmpty(x))
                ? value + "#" + shortcutValue
                : shortcutValue;
            targetNodeElement.SetAttribute("Shortcuts", pakedValue);
            return true;
        }

       
        

        private void DeleteCurrentRepeatedShortcuts(IList<XmlNode> allNodes)
        {
            var valuesForCheck = _idToValueDictionary.Select(s => s.Value).ToList();
            foreach (var node in allNodes)
            {
                if (!(node is XmlElement elementNode))
                {
                    continue;
                }

                var values = (elementNode.Attributes?["Shortcuts"]?.Value ?? string.Empty).Split('#').ToList();
                // Removes only whole entries equal to one of the two chords, compared
                // case-sensitively: "Ctrl+C#Ctrl+Alt+5" becomes "Ctrl+C". Every element is
                // rewritten, so one that had no Shortcuts attribute gets an empty one.
                var checkedValues = values.Where(x => !valuesForCheck.Any(y => y.Equals(x, StringComparison.InvariantCulture))).ToList();
                var fixedValue = string.Join("#", checkedValues);
                elementNode.SetAttribute("Shortcuts", fixedValue);
            }
        }

        private XmlDocument GetXmlDoc()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Any load failure, such as a missing or malformed file, returns null instead of
                // throwing.
                doc.Load(_shortcutFilePath);
                return doc;
            }
            catch
            {
                return null;
            }
        }

        private IList<XmlNode> GetAllNodes(XmlDocument doc)
        {
            // Only children of the document's top-level nodes are searched, so command entries
            // must sit directly under the root element.
            return doc.ChildNodes.Cast<XmlNode>().SelectMany(s => s.ChildNodes.Cast<XmlNode>()).ToList();
        }

        private void CopyDefaultShortcutFile(string shortcutFilePath)
        {
            var directory = Path.GetDirectoryName(shortcutFilePath);
            _resourceFactory.CopyDefaultShortCutFile(directory);
        }

        public bool DoShortcutsExist()
        {
            // Uses Data.VersionNumber rather than the application object, so it checks whichever
            // file that value points to.
            _shortcutFilePath = GetShortcutFilePath(Data.VersionNumber);
            if (!CheckIsShortcutFileExist()) return false;
            var doc = GetXmlDoc();
            if (doc == null) return false;
            var allNodes = GetAllNodes(doc);
            if (!allNodes.Any()) return false;
            foreach (var item in _idToValueDictionary)
            {
                if (!CheckIsShortcutValid(allNodes, item.Key, item.Value))
                {
                    return false;
                }
            }

            return true;
        }

        private bool CheckIsShortcutValid(IList<XmlNode> allNodes, string commandId, string shortcutValue)
        {
            var targetNode = allNodes.FirstOrDefault(x => x?.Attributes?["CommandId"]?.Value.Equals(commandId) == true);
            if (targetNode == null)
            {
                return false;
            }
            var values = (targetNode.Attributes?["Shortcuts"]?.Value ?? string.Empty).Split('#').ToList();
            // The chord must appear as a whole '#'-separated entry, compared case-sensitively.
            return values.Any(x => x.Equals(shortcutValue, StringComparison.InvariantCulture));
        }

        public void Paste()
        {
            // Splitting "Ctrl+Alt+6" on '+' leaves "6", the only key sent while the modifiers are
            // held.
            var lastDigit = _idToValueDictionary[CommandIdPasteCurrent].Split('+').LastOrDefault();
            SendCtrlAltDigit(lastDigit);
        }

        private void SendCtrlAltDigit(string lastDigit)
        {
            // The modifiers are pressed before the digit and released in reverse order, with a 10
            // ms pause between steps.
            _pressKey.PressCtrl();
            Thread.Sleep(10);
            _pressKey.PressAlt();
            Thread.Sleep(10);
            _pressKey.SendString(lastDigit);
            Thread.Sleep(10);
            _pressKey.ReleaseAlt();
            Thread.Sleep(10);
            _pressKey.ReleaseCtrl();
        }

        public void Finish()
        {
            var lastDigit = _idToValueDictionary[CommandIdFinish].Split('+').LastOrDefault();
            SendCtrlAltDigit(lastDigit);
        }
    }
}
