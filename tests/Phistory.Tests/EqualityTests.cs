using Xunit;

namespace Phistory.Tests
{
    public class EqualityTests
    {
        [Fact]
        public void NodesOfAnotherShapeAndOtherTypesAreNotEqual()
        {
            // Pictures sharing a time give a leaf and an inner node with the same key.
            ClusterNode<int> leaf = new ClusterNode<int>(5, 1);
            ClusterNode<int> inner = new ClusterNode<int>(new ClusterNode<int>(5, 2), new ClusterNode<int>(5, 3));
            Assert.False(leaf.Equals(inner));

            Assert.False(ThumbnailSize.THUMB_SIZE_S.Equals(null));
            Assert.False(ThumbnailSize.THUMB_SIZE_S.Equals(ThumbnailAngle.THUMB_ANGLE_0));
            Assert.False(ThumbnailAngle.THUMB_ANGLE_0.Equals(null));
        }
    }
}
