using System;
using System.Reflection.Emit;
using Xunit;

namespace EnvLoader.Tests
{
    public class Part150Tests
    {
        [Fact]
        public void DeflateTables_CanonicalCodesAndTheirTreeAgree()
        {
            var codes = DeflateTables.CreateCodeEntries(new[] { 2, 1, 3, 3 });
            Assert.Equal(new[] { 2, 0, 6, 7 }, Array.ConvertAll(codes, c => c.Code));

            var tree = DeflateTables.BuildTree(codes);
            Assert.Equal(1, tree.Left.Symbol);
            Assert.Equal(0, tree.Right.Left.Symbol);
            Assert.Equal(3, tree.Right.Right.Right.Symbol);

            // Lengths of a frequency table: the most frequent symbol gets the shortest code.
            Assert.Equal(new[] { 3, 3, 2, 1 }, DeflateTables.ComputeCodeLengths(new[] { 1, 1, 2, 4 }));
        }

        [Fact]
        public void DeflateTables_LengthAndDistanceBucketsAndRunLengths()
        {
            DeflateTables.GetLengthSymbol(12, out var code, out var extra, out var bits);
            Assert.Equal((265, 1, 1), (code, extra, bits));
            DeflateTables.GetLengthBase(265, out var baseLength, out var extraBits);
            Assert.Equal((11, 1), (baseLength, extraBits));
            DeflateTables.GetDistanceSymbol(6, out var bucket, out var offset, out var distanceBits);
            Assert.Equal((4, 1, 1), (bucket, offset, distanceBits));

            // Twelve zeros are one 18; a value and four copies are the value and a 16.
            Assert.Equal(new[] { 18, 1 }, DeflateTables.RunLengthEncode(new int[12], 0, 12));
            Assert.Equal(new[] { 5, 16, 1 }, DeflateTables.RunLengthEncode(new[] { 5, 5, 5, 5, 5 }, 0, 5));
            Assert.Equal(new[] { 0, 0, 7 }, DeflateTables.RunLengthEncode(new[] { 0, 0, 7 }, 0, 3));
        }

        [Fact]
        public void DelegateTypeFactory_OneTypePerSignature_AndBindsADynamicMethod()
        {
            var factory = new DelegateTypeFactory();
            var signature = new AssemblyAnchor { efp = typeof(int), efq = new[] { typeof(int) } };
            var key = new DelegateCacheKey();
            var type = factory.GetDelegateType(key, signature);
            Assert.Same(type, factory.GetDelegateType(new DelegateCacheKey(), signature));

            var method = new DynamicMethod("Twice", typeof(int), new[] { typeof(object), typeof(int) }, typeof(Part150Tests).Module);
            var il = method.GetILGenerator();
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldc_I4_2);
            il.Emit(OpCodes.Mul);
            il.Emit(OpCodes.Ret);
            // The binder's method, named after the dynamic method, binds its first argument to the target.
            var binder = factory.CreateClosureDelegate(method, type);
            var bound = (Delegate)binder.GetType().GetMethod("Twice").Invoke(binder, new object[] { "target" });
            Assert.Equal(42, bound.DynamicInvoke(21));
        }

        [Fact]
        public void Module1_DistanceIsSquared()
        {
            Assert.Equal(25f, Module1.distance(1, 1, 4, 5));
        }
    }
}
