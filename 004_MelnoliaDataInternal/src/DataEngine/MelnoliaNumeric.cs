using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Data;
using System.Data.SqlTypes;

namespace Melnolia.Data.Internal.DataEngine
{
    /// <summary>
    /// Numeric SQL type
    /// </summary>
    internal sealed partial class MelnoliaNumeric : VType
    {
        #region Private Fields
        #region Private Readonly ... Properties  ...........
        /// <summary>
        /// Precision for numeric types.
        /// </summary>
        private readonly Int32 m_precision;
        /// <summary>
        /// Scale for numeric types.
        /// </summary>
        private readonly Int32 m_scale;
        #endregion

        #region Private ... Fields  ................ variables etc...
        /// <summary>
        /// Absolute value of binary bytes in ULONG.
        /// </summary>
        private ulong[] BinaryBytesInULONG;
        /// <summary>
        /// True if positive.
        /// </summary>
        private bool? ifPositive;
        /// <summary>
        /// Number of digits in max decimal value.
        /// </summary>
        static private int numDigitsInDecimalMaxValue;
        /// <summary>
        /// Max scale for decimal value.
        /// </summary>
        static private int maxScale;
        /// <summary>
        /// Max decimal value.
        /// </summary>
        static private ulong[] decimalMaxValue;
        /// <summary>
        /// BigInt_tentothe_power[i] = pow(10, i).
        /// </summary>
        static private ulong[][] BigInt_tentothe_power;
        #endregion
        #endregion

        /// <summary>
        /// Constructor by native value.
        /// </summary>
        public MelnoliaNumeric(object value, DataDestination dest)
            : base(value, dest, false)
        {
        }
        /// <summary>
        /// Constructor by server side value.
        /// </summary>
        public MelnoliaNumeric(byte[] value, Int32 precision, Int32 scale, DataDestination dest)
            : base(value, dest, true)
        {
            m_precision = precision;
            m_scale = scale;
        }

        /// <summary>
        /// Native value to string
        /// </summary>
        /// <returns>Native value in string.</returns>
        protected override string CreateStringValueFromNative()
        {                       
            // In the case of using SSIS, DecimalValue property should be used 
            // because the Value property returns SqlDecimal value.
            if (NativeValue is SqlDecimal)
            {
                return ((SqlDecimal)NativeValue).ToString();
            }
            return ((decimal)NativeValue).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Melnolia value to decimal.
        /// </summary>
        /// <returns>Native value in decimal.</returns>
        protected override object CreateNativeValue(bool isBinaryTransfer)
        {
            if (isBinaryTransfer)
                return getDecimalFromBinaryBytes();
            else
                return decimal.Parse(StringValue, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Melnolia value to string
        /// </summary>
        /// <returns>Server side value in string.</returns>
        protected override string CreateStringValueFromServer(bool isBinaryTransfer)
        {
            if (isBinaryTransfer)
            {
                StringBuilder sb = new StringBuilder();
                bool ifPositive = getIfPositiveFlag();
                ulong[] absoluteValueInULONG = getBinaryBytesInULONG();
                ulong[] copiedBytes = new ulong[absoluteValueInULONG.Length];

                Array.Copy(absoluteValueInULONG, copiedBytes, copiedBytes.Length);

                // Each 64-bit word adds at most about 20 decimal digits, and each quotient slot
                // takes 19, so this bounds the number of digit groups; the extra slot covers
                // rounding of the division.
                ulong[] quotient = new ulong[(20 * copiedBytes.Length) / 19 + 1];
                Int32 countQuotient = 0;
                bool ifRound = false;

                do
                {
                    // Each pass divides the magnitude by 10^19 and keeps the remainder, so
                    // quotient holds base-10^19 digit groups from least to most significant; the
                    // loop ends once the remaining value's lowest word is zero.
                    quotient[countQuotient++] = (divideTwoBigNumbers(ref copiedBytes, BigInt_tentothe_power[19], ref ifRound))[1];
                }
                while (copiedBytes.Last() != 0);

                // The most significant group is written without padding so no leading zeros
                // appear; every lower group is padded to exactly 19 digits, e.g. 10^19 + 5 gives
                // "1" then "0000000000000000005".
                sb.Append(quotient[--countQuotient]);
                while (countQuotient > 0)
                    sb.Append(quotient[--countQuotient].ToString("D19"));

                // Append '.' under the condition that m_scale is not 0.
                if (m_scale == 0)
                {
                    if (!ifPositive)
                        return sb.Insert(0, '-').ToString();
                    else
                        return sb.ToString();
                }
                // offset is the count of integer digits. With digits "5" and scale 3, offset is
                // -2, so four zeros are prepended to make "00005" and the point goes after the
                // first, giving "0.005".
                int offset = sb.Length - m_scale;
                if (offset > 0)
                {
                    sb.Insert(offset, '.');
                }
                else
                {
                    for (int i = 0; i < (1 - offset); i++)
                        sb.Insert(0, '0');
                    sb.Insert(1, '.');
                }

                if (!ifPositive)
                    return sb.Insert(0, '-').ToString();
                else
                    return sb.ToString();
            }
            else
            {
                return Encoding.UTF8.GetString(StringBytes);
            }

        }

        /// <summary>
        /// Generate decimal value in .NET
        /// </summary>
        /// <returns>Generated value.</returns>
        private decimal getDecimalFromBinaryBytes()
        {
            bool ifPositive = getIfPositiveFlag();
            ulong[] absoluteValueInULONG = getBinaryBytesInULONG();
            ulong[] copiedBinaryBytes = new ulong[absoluteValueInULONG.Length];

            Array.Copy(absoluteValueInULONG, copiedBinaryBytes, copiedBinaryBytes.Length);

            // Melnolia numeric -> .NET decimal
            int newScale = m_scale;

            int i = numDigitsInDecimalMaxValue;
            // Finds the smallest i at or above the digit count of decimal.MaxValue for which the
            // magnitude is below 10^i; the loop stops once i passes that count plus the scale.
            for (; i <= numDigitsInDecimalMaxValue + newScale && compareTwoBigNumbers(copiedBinaryBytes, BigInt_tentothe_power[i]) != -1; i++) ;

            // Melnolia value is larger than decimal::MaxValue
            if (i > numDigitsInDecimalMaxValue + newScale)
                throw new OverflowException();

            // Step 1.
            // If the value cannot be expressed in decimal with the same scale, down scaling.
            int downScale = Math.Max(0, Math.Max(i - numDigitsInDecimalMaxValue, newScale - maxScale));
            bool ifRound = false;

            if (downScale != 0)
            {
                divideTwoBigNumbers(ref copiedBinaryBytes, BigInt_tentothe_power[downScale], ref ifRound);
                newScale -= downScale;
            }

            // Step 2.
            // If the value is larger than decimal::MaxValue, down scaling again.
            int ifBinaryBytesIsLarger = compareTwoBigNumbers(copiedBinaryBytes, decimalMaxValue);

            // An equal value still overflows when the dropped digits round up, so that case also
            // drops one more digit.
            if (ifBinaryBytesIsLarger == 1 || ((ifBinaryBytesIsLarger == 0) && ifRound))
            {
                // With no fractional digits left to drop, the value cannot fit in a decimal.
                if (newScale == 0)
                    throw new OverflowException();

                // Down scaling process.
                divideTwoBigNumbers(ref copiedBinaryBytes, BigInt_tentothe_power[1], ref ifRound);
                newScale--;
            }

            // Rounding is half-up: ifRound is true when the remainder of the last division is at
            // least half the divisor.
            if (ifRound)
                roundBigNumer(copiedBinaryBytes);

            // Step 3.
            // Create BigNumber of absolute value.
            int[] absoluteValueInInt32 = convertToInt32ArrayDecimal(copiedBinaryBytes);

            // Step 4.
            // Convert BigNumber to decimal.
            return (new decimal(absoluteValueInInt32[0], absoluteValueInInt32[1],
                                absoluteValueInInt32[2], !ifPositive, (byte)newScale));
        }
        /// <summary>
        /// Return True if number is positive. 
        /// </summary>        
        private bool getIfPositiveFlag()
        {
            // If BinaryBytes are already evaluted,no need to recalculate.
            if (ifPositive.HasValue)
                return ifPositive.Value;

            // Checking the MSB of BinaryBytes.
            ifPositive = (this.BinaryBytes[0] >> 7 == 0);
            // invertSign rewrites BinaryBytes in place to the absolute value, so it must run
            // before getBinaryBytesInULONG reads the bytes; ifPositive is cached so the inversion
            // happens only once.
            if (ifPositive == false)
                invertSign();

            return ifPositive.Value;
        }
        /// <summary>
        /// Negative the BinaryBytes. e.g. 3 -> -3, -3 -> 3.
        /// </summary>
        private void invertSign()
        {
            // Taking 1s component.
            for (int i = 0; i < this.BinaryBytes.Length; i++)
            {
                // Two's complement negation: flip every bit, then add one with carry from the
                // least significant byte.
                this.BinaryBytes[i] = (byte)(this.BinaryBytes[i] ^ (byte.MaxValue));
            }
            
            // Add 1 to value.
            byte binaryByteFilled1 = 1;
            for (int i = this.BinaryBytes.Length - 1; i >= 0; i--)
            {
                this.BinaryBytes[i] = (byte)(this.BinaryBytes[i] + binaryByteFilled1);
                // A byte that is nonzero after the increment did not wrap, so the carry stops
                // here.
                if (this.BinaryBytes[i] != 0)
                    break;
            }
        }
        /// <summary>
        /// Numeric: Get absolute value of BigInteger. Return ULONG array.
        /// </summary>        
        private ulong[] getBinaryBytesInULONG()
        {
            // The conversion reverses bytes in place on little-endian machines, so a second run
            // would scramble BinaryBytes; the cached array is returned instead.
            if (BinaryBytesInULONG != null)
                return BinaryBytesInULONG;

            // Find invalid bytes count in the byte array.
            int invalidBytesCount = 0;
            for (; invalidBytesCount < this.BinaryBytes.Length; invalidBytesCount++)
                if (this.BinaryBytes[invalidBytesCount] != 0)
                    break;

            // Calculate valid ULONG count.
            int validULONGCount = this.BinaryBytes.Length / 8 - invalidBytesCount / 8;

            // We should create at least 1 length array.
            if (validULONGCount == 0)
                validULONGCount++;

            this.BinaryBytesInULONG = new ulong[validULONGCount];

            // Words are filled most significant first, so index 0 of BinaryBytesInULONG holds the
            // highest word.
            int startIndex = this.BinaryBytes.Length - validULONGCount * 8;
            int backIndex = 0;
            while (startIndex < this.BinaryBytes.Length)
            {
                // Reverse byte order if the computer architecture is little endian. 
                if (BitConverter.IsLittleEndian)
                    Array.Reverse(this.BinaryBytes, startIndex, 8);

                this.BinaryBytesInULONG[backIndex] = BitConverter.ToUInt64(this.BinaryBytes, startIndex);
                startIndex += 8;
                backIndex++;
            }
            return BinaryBytesInULONG;
        }

        /// <summary>
        /// Calculate the count of unused(0) words by traversing from index 0.
        /// </summary>
        private Int32 unusedWordsCount(ulong[] num1)
        {
            int count = 0;
            while (count < num1.Length && num1[count] == 0)
                ++count;

            // If dividend is 0, index should go back 1. 
            // Note: the index cannot go out of range. num1.Length minimum value is 1.
            if (count == num1.Length)
                count--;

            return count;
        }


        /// <summary>
        /// Splits the lowest 96 bits of the number into the Lo, Mid and Hi words of a decimal.
        /// </summary>        
        private int[] convertToInt32ArrayDecimal(ulong[] num)
        {
            int[] ret = new int[3];
            ret[0] = (Int32)(num.Last() & 0x00000000FFFFFFFF);	// Lo bit
            ret[1] = (Int32)((num.Last() & 0xFFFFFFFF00000000) >> 32);	// Mid bit
            // Only the low 32 bits of the second-lowest word form the Hi part; any higher bits
            // must already be zero for the result to be correct.
            if (num.Length == 1 || num[num.Length - 2] == 0)
                ret[2] = 0;	// Hi BIT
            else
                ret[2] = (Int32)(num[num.Length - 2] & 0x00000000FFFFFFFF);

            return ret;
        }
        /// <summary>
        /// Return 0 if equal, return 1 if num1 is bigger, return -1 if num2 is bigger.
        /// </summary>        
        private int compareTwoBigNumbers(ulong[] num1, ulong[] num2)
        {
            // Get valid ULONG arrays. Find valid bytes count in the byte array
            int validWordCountInNum1 = unusedWordsCount(num1);
            int validWordCountInNum2 = unusedWordsCount(num2);

            int validWordsCountInNum1 = num1.Length - validWordCountInNum1;
            int validWordsCountInNum2 = num2.Length - validWordCountInNum2;

            // Compare with each ULONG arrays.
            if (validWordsCountInNum1 != validWordsCountInNum2)
            {
                if (validWordsCountInNum1 < validWordsCountInNum2)
                    return -1;
                else
                    return 1;
            }

            // Both numbers have the same count of significant words here, so the indexes advance
            // together and reach their ends together.
            int startIndex1 = validWordCountInNum1;
            int startIndex2 = validWordCountInNum2;
            while (startIndex1 < num1.Length)
            {
                if (num1[startIndex1] != num2[startIndex2])
                {
                    if (num1[startIndex1] < num2[startIndex2])
                        return -1;
                    else
                        return 1;
                }
                startIndex1++;
                startIndex2++;
            }
            return 0;
        }

        /// <summary>
        /// Divide two big numbers.
        /// </summary>
        private ulong[] divideTwoBigNumbers(ref ulong[] dividend, ulong[] divisor, ref bool ifRound)
        {
            int unusedWordsCountInDividend = unusedWordsCount(dividend);
            int validWordsCount = dividend.Length - unusedWordsCountInDividend;
            ulong[] quotient = new ulong[validWordsCount];
            // One extra word lets the remainder grow past the divisor by a shifted bit without
            // losing it before the subtraction.
            ulong[] remainder = new ulong[divisor.Length + 1];

            // Restoring binary long division: each step moves the dividend's top bit into the
            // remainder and sets the matching quotient bit when the divisor can be subtracted.
            for (int i = 0; i < validWordsCount * 64; ++i)
            {
                leftShiftByOne(remainder);
                remainder[remainder.Length - 1] = remainder[remainder.Length - 1] | (dividend[unusedWordsCountInDividend] >> 63);

                // Shifting the dividend left brings its next bit to the top word read above, and
                // also leaves the dividend zero at the end.
                leftShiftByOne(dividend);
                leftShiftByOne(quotient);

                // Condition: remainder >= divisor. Note: if (remainder <= divisor), it is not needed in the case of this operation. 
                if (compareTwoBigNumbers(remainder, divisor) != -1)
                {
                    remainder = subtractTwoBigNumbers(remainder, divisor);
                    quotient[quotient.Length - 1] = quotient[quotient.Length - 1] | (ulong)1;
                }
            }

            // Doubling the remainder and comparing it with the divisor tests whether the remainder
            // is at least half the divisor; the right shift restores the remainder afterwards.
            leftShiftByOne(remainder);    // Round operation. Get MSB to LSB by left shifting by one.
            ifRound = compareTwoBigNumbers(remainder, divisor) == -1 ? false : true;
            rightShiftByOne(remainder);
            // The dividend is replaced by the quotient, which has only the significant words, so
            // callers see a shorter array.
            dividend = quotient;

            return remainder;
        }

        /// <summary>
        /// Round a number. Carry operation.
        /// </summary>
        private void roundBigNumer(ulong[] num)
        {
            for (int i = num.Length - 1; i >= 0; i--)
            {
                // The increment carries into the next higher word only when this word wraps to
                // zero.
                num[i]++;
                if (num[i] != 0)
                    break;
            }
        }

        /// <summary>
        /// Subtraction big numbers. Note: num1 >= num2
        /// </summary>        
        private ulong[] subtractTwoBigNumbers(ulong[] num1, ulong[] num2)
        {
            ulong borrow = 0;

            int index = 1;
            for (; index <= num2.Length; ++index)
            {
                ulong subResult = num1[num1.Length - index];
                ulong subPart = num2[num2.Length - index];

                // borrow
                if (subResult > subPart || (subResult == subPart && borrow == 0))
                {   // subPart, subResult
                    num1[num1.Length - index] = subResult - subPart - borrow;
                    borrow = 0;
                }
                else
                {   // 0x8000...., 0x00000001
                    // Computes subResult - subPart - borrow modulo 2^64 when the true difference
                    // would be negative, then borrows one from the next word.
                    num1[num1.Length - index] = ulong.MaxValue - subPart
                        - borrow + 1 + subResult;
                    borrow = 1;
                }
            }

            // carry
            if (borrow == 1)
                num1[num1.Length - index]--;

            return num1;
        }

        /// <summary>
        /// LeftShiftByOne.
        /// </summary>        
        private void leftShiftByOne(ulong[] num)
        {
            int i;

            for (i = 0; i < num.Length - 1; i++)
            {
                // Each word takes the top bit of the next, less significant word; index 0 is the
                // most significant word, and its top bit is dropped.
                num[i] = num[i] << 1 | num[i + 1] >> 63;
            }
            num[i] <<= 1;
        }

        /// <summary>
        /// RightShiftByOne.
        /// </summary>        
        private void rightShiftByOne(ulong[] num)
        {
            int i = num.Length - 1;
            for (; i > 0; i--)
            {
                // Each word takes the low bit of the next, more significant word into its top bit.
                num[i] = num[i] >> 1 | num[i - 1] << 63;
            }

            num[i] >>= 1;
        }
    }
}
