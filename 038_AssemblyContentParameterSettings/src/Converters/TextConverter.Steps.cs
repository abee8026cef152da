using System;
using System.Linq;
using AssemblyContentParameterSettings;

namespace Converters
{
    internal sealed partial class TextConverter
    {
        /// <summary>
        /// The part of one entry before the separator key.
        /// </summary>
        private static string FirstStep(string part)
        {
            return part.Split(new[] { MultiLanSentences.YPXUP3I }, StringSplitOptions.None).First();
        }

        /// <summary>
        /// The entry's name without its file extension.
        /// </summary>
        private static string SecondStep(string part)
        {
            return part.Replace(".dat", string.Empty);
        }
    }
}
