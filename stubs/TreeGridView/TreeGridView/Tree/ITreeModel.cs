// Stand-in for the TreeGridView library: the model that a tree list asks for the children of a node (null: the root).
using System.Collections;

namespace TreeGridView.Tree
{
    public interface ITreeModel
    {
        IEnumerable GetChildren(object parent);

        bool HasChildren(object parent);
    }
}
