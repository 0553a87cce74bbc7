using System.Collections;

namespace TelleRo.Cms.Core.Extensions
{
    public static class BitArrayExtensions
    {
        /// <summary>
        /// The bits as an int mask: bit i of the array is 1 &lt;&lt; i.
        /// </summary>
        public static int ToInt(this BitArray bits)
        {
            var result = 0;
            for (var i = 0; i < bits.Length && i < 32; i++)
            {
                if (bits[i])
                {
                    result |= 1 << i;
                }
            }

            return result;
        }
    }
}
