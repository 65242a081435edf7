using System;

namespace Melnolia.Data.Internal.DataEngine
{
    /// <summary>
    /// Numeric SQL type: the tables the binary conversions read.
    /// </summary>
    internal sealed partial class MelnoliaNumeric
    {
        /// <summary>
        /// Powers of ten up to the largest digit count a numeric and a decimal's digits can need
        /// together (1024 + 29), and a few more.
        /// </summary>
        private const int PowersOfTenCount = 1100;

        /// <summary>
        /// Fills the decimal limits and the powers of ten, each a big number whose words run from
        /// most to least significant.
        /// </summary>
        static MelnoliaNumeric()
        {
            // decimal.MaxValue is 2^96 - 1: 79228162514264337593543950335, 29 digits.
            numDigitsInDecimalMaxValue = decimal.MaxValue.ToString(System.Globalization.CultureInfo.InvariantCulture).Length;
            maxScale = 28;
            decimalMaxValue = new ulong[] { 0x00000000FFFFFFFFUL, 0xFFFFFFFFFFFFFFFFUL };

            BigInt_tentothe_power = new ulong[PowersOfTenCount][];
            // Built in 32-bit limbs, least significant first, multiplying by ten each step.
            uint[] limbs = new uint[] { 1 };
            int used = 1;
            for (int power = 0; power < PowersOfTenCount; power++)
            {
                int words = (used + 1) / 2;
                ulong[] number = new ulong[words];
                for (int w = 0; w < words; w++)
                {
                    ulong low = limbs[2 * w];
                    ulong high = 2 * w + 1 < used ? limbs[2 * w + 1] : 0;
                    number[words - 1 - w] = (high << 32) | low;
                }
                BigInt_tentothe_power[power] = number;

                ulong carry = 0;
                for (int l = 0; l < used; l++)
                {
                    ulong product = (ulong)limbs[l] * 10 + carry;
                    limbs[l] = (uint)product;
                    carry = product >> 32;
                }
                if (carry != 0)
                {
                    if (used == limbs.Length)
                    {
                        Array.Resize(ref limbs, limbs.Length * 2);
                    }
                    limbs[used++] = (uint)carry;
                }
            }
        }
    }
}
