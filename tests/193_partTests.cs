using System.Reflection;
using Xunit;

namespace EnvLoader.Tests
{
    public class PartTests
    {
        private static byte[] Decompress(byte[] source, int length)
        {
            var target = new byte[length];
            typeof(Environment.clEnvironment).Assembly.GetType("StringResources")
                .GetMethod("Decompress", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { source, 0, target });
            return target;
        }

        [Fact]
        public void Decompress_CopiesBackReferencesOverTheirOwnOutput_AndStopsAtOneBeforeTheStart()
        {
            // Flags 0b10: a literal 'a', then a copy of 3 bytes from 1 back, which repeats it.
            Assert.Equal(new byte[] { 97, 97, 97, 97 }, Decompress(new byte[] { 0x02, 97, 0x00, 0x01 }, 4));
            // A copy from 2 back after one byte points before the output: the rest stays zero.
            Assert.Equal(new byte[] { 97, 0, 0, 0 }, Decompress(new byte[] { 0x02, 97, 0x00, 0x02 }, 4));
        }
    }
}
