/*
 * Serves numeric constants read from an embedded resource. On first use of TableStore, its static
 * constructor sets up the resource name provider and then builds the single Instance. That
 * constructor opens the manifest resource, passes it through StreamDecoder and reads four sections
 * (ints, longs, floats and doubles) into arrays. The Get methods only index those arrays.
 * LoadArray decodes a caller's bytes the same way and parses one self-describing typed array from
 * the result.
 */
using System;
using System.IO;
using System.Reflection;

internal class ResourceTables
{
    public static int GetInt32(int index) => TableStore.Instance.ints[index];

    public static long GetInt64(int index) => TableStore.Instance.longs[index];

    public static float GetSingle(int index) => TableStore.Instance.floats[index];

    public static double GetDouble(int index) => TableStore.Instance.doubles[index];

    public static Array LoadArray(byte[] data)
    {
        using (MemoryStream stream = StreamDecoder.Decode(new MemoryStream(data)))
        {
            return TableStore.ReadArray(stream);
        }
    }

    /// <summary>
    /// XORs each character of the literal with 121, walking from the last index to the first, and
    /// returns the new string; TableStore uses it as its resource name.
    /// </summary>
    public static string DecodeName()
    {
        char[] chars = "".ToCharArray();
        int index = chars.Length;
        while ((index = index - 1) >= 0)
            chars[index] = (char)(chars[index] ^ 121);
        return new string(chars);
    }

    private sealed class TableStore
    {
        /// <summary>
        /// The count keys unmask each section's element count; int and long values are also
        /// unmasked, while float and double values are read as stored.
        /// </summary>
        private const int IntCountKey = -619741320 ^ -245650482;
        private const int IntValueKey = 43699259;
        private const int LongCountKey = 160283757;
        private const long LongValueKey = 60022061 ^ 237919949;
        private const int FloatCountKey = 885099465;
        private const int DoubleCountKey = 258389775;
        private const int ArrayLengthKey = 68251769;

        private static readonly NameProvider nameProvider;
        public static readonly TableStore Instance;

        internal int[] ints;
        internal long[] longs;
        internal float[] floats;
        internal double[] doubles;

        static TableStore()
        {
            // nameProvider must be assigned before Instance, because the instance constructor
            // calls it; in the reverse order it would invoke a null delegate.
            nameProvider = new NameProvider(DecodeName);
            Instance = new TableStore();
        }

        private TableStore()
        {
            MemoryStream stream = StreamDecoder.Decode(typeof(TableStore).GetTypeInfo().Assembly.GetManifestResourceStream(nameProvider.Invoke()));
            Read(stream);
        }

        /// <summary>
        /// Sections must appear in the order ints, longs, floats, doubles, each as a masked count
        /// followed by its values. A count of zero or less leaves that array null, so any later Get
        /// for that type throws. Arrays fill from the last index down, so the first value in the
        /// stream lands at the highest index.
        /// </summary>
        private void Read(Stream input)
        {
            BinaryReader reader = new BinaryReader(input);

            int count = reader.ReadInt32() ^ IntCountKey;
            if (count > 0)
            {
                ints = new int[count];
                while ((count = count - 1) >= 0)
                    ints[count] = reader.ReadInt32() ^ IntValueKey;
            }

            count = reader.ReadInt32() ^ LongCountKey;
            if (count > 0)
            {
                longs = new long[count];
                while ((count = count - 1) >= 0)
                    longs[count] = reader.ReadInt64() ^ LongValueKey;
            }

            count = reader.ReadInt32() ^ FloatCountKey;
            if (count > 0)
            {
                floats = new float[count];
                while ((count = count - 1) >= 0)
                    floats[count] = reader.ReadSingle();
            }

            count = reader.ReadInt32() ^ DoubleCountKey;
            if (count > 0)
            {
                doubles = new double[count];
                while ((count = count - 1) >= 0)
                    doubles[count] = reader.ReadDouble();
            }
        }

        internal static Array ReadArray(MemoryStream input)
        {
            BinaryReader reader = new BinaryReader(input);
            string typeName = reader.ReadString();
            int length = reader.ReadInt32() ^ ArrayLengthKey;
            byte kind = reader.ReadByte();
            // The layout is a type name, a masked length and a kind byte; the name is resolved
            // even for kinds 1 and 2, which do not use it, so an unknown name throws there too.
            Type elementType = Type.GetType(typeName, true);

            if (kind == 1)
            {
                byte[] bytes = new byte[length];
                reader.Read(bytes, 0, length);
                return bytes;
            }

            if (kind == 2)
                return reader.ReadChars(length);

            // Other kinds build an array of the named element type; each value FillArray reads
            // must suit that type, or SetValue throws.
            Array array = Array.CreateInstance(elementType, length);
            FillArray(kind, array, length, reader);
            return array;
        }

        /// <summary>
        /// The kind is checked per element, so an unknown kind throws InvalidOperationException on
        /// the first element, and a zero length returns without checking it.
        /// </summary>
        private static void FillArray(byte kind, Array array, int length, BinaryReader reader)
        {
            for (int index = 0; index < length; index++)
            {
                object value;
                switch (kind)
                {
                    case 3:
                        value = reader.ReadBoolean();
                        break;
                    case 4:
                        value = reader.ReadDouble();
                        break;
                    case 5:
                        value = reader.ReadInt16();
                        break;
                    case 6:
                        value = reader.ReadInt32();
                        break;
                    case 7:
                        value = reader.ReadInt64();
                        break;
                    case 8:
                        value = reader.ReadSByte();
                        break;
                    case 9:
                        value = reader.ReadSingle();
                        break;
                    case 10:
                        value = reader.ReadUInt16();
                        break;
                    case 11:
                        value = reader.ReadUInt32();
                        break;
                    case 12:
                        value = reader.ReadUInt64();
                        break;
                    case 13:
                        value = reader.ReadDecimal();
                        break;
                    default:
                        throw new InvalidOperationException();
                }

                array.SetValue(value, index);
            }
        }
    }

    private delegate string NameProvider();
}
