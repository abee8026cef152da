// HelixToolkit.Wpf.SharpDX stand-in: a group of scene elements; its bounds hold all of its children.
using System.Collections.ObjectModel;
using System.Linq;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class GroupModel3D : Element3D
    {
        public ObservableCollection<Element3D> Children { get; } = new ObservableCollection<Element3D>();

        public override BoundingBox Bounds
        {
            get
            {
                var boxes = Children.Select(c => c.BoundsWithTransform).ToList();
                if (boxes.Count == 0) return new BoundingBox();
                return boxes.Aggregate(BoundingBox.Merge);
            }
        }
    }
}
