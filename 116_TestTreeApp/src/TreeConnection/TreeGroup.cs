/*
 * Holds one group of trees as a list of string keys, together with one tuple that describes its
 * connection line: an id, a line type and a tree type. Both values can be read and replaced
 * through properties.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using TestTreeApp.Handlers;

namespace TestTreeApp.TreeConnection
{
    public class TreeGroup
    {
        private List<string> trees;

        // Tuple: splineId + spline type + tree type.
        private (string id, ConnectionLineType splType, string treeType) spline;

        public TreeGroup()
        {
            trees = new List<string>();
            // By default there is no spline id, the line type is Line, and the tree type is empty.
            spline = (null, ConnectionLineType.Line, string.Empty);
        }

        public List<string> Trees
        {
            get { return trees; }
            set { trees = value; }
        }
        /// <summary>
        /// The whole tuple is returned and replaced as one value, even though the property name
        /// mentions only the id.
        /// </summary>
        public (string id, ConnectionLineType splType, string treeType) SplineId
        {
            get { return spline; }
            set { spline = value; }
        }
    }
}
