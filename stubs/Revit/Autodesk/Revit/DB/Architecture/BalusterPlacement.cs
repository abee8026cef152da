// Stand-in for the host (Revit API): how a railing type places its balusters and posts.
namespace Autodesk.Revit.DB.Architecture
{
    public class BalusterPlacement
    {
        public BalusterPattern BalusterPattern { get; private set; } = new BalusterPattern();

        /// <summary>Stand-in only: a copy, for a duplicated type.</summary>
        internal BalusterPlacement Copy() => new BalusterPlacement
        {
            BalusterPattern = BalusterPattern.Copy(),
            PostPattern = new PostPattern
            {
                CornerPost = new BalusterInfo { BalusterFamilyId = PostPattern.CornerPost.BalusterFamilyId },
                EndPost = new BalusterInfo { BalusterFamilyId = PostPattern.EndPost.BalusterFamilyId },
                StartPost = new BalusterInfo { BalusterFamilyId = PostPattern.StartPost.BalusterFamilyId }
            }
        };

        public PostPattern PostPattern { get; private set; } = new PostPattern();
    }
}
