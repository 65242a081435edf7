namespace Melnolia.Data.Internal.ADO.Net
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Windows.Forms;
    using Melnolia.Data.Internal.ADO.Net.Properties;
    using Melnolia.Data.Internal.DotNetDSI;

    /// <summary>
    /// This class is used for decoding and validating an existing license file.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1304:NonPrivateReadonlyFieldsMustBeginWithUpperCaseLetter", Justification = "Reviewed. Suppression is OK here.")]
    public class EvalLicense : ILicense
    {
        /// <summary>
        /// Constructor for the EvalLicense Class.
        /// <returns>A new instance of the EvalLicense class</returns>.
        /// </summary>
        public EvalLicense()
        {
            this.m_Version = 0;
            this.m_StartDate = 0;
            this.m_EndDate = 0;
            // 7776000 seconds is 90 days (90 × 86400). The check below compares this against the
            // end minus start gap read from the file.
            this.m_LicenseLength = 7776000u;
            // Sized to LICENSE_FILESIZE (28), so indexes 0 to 27 are valid. DecodeLicenseData
            // reads as high as index 27.
            this.m_LicenseBinaryBuffer = new byte[EvalLicense.LICENSE_FILESIZE];
            // The file is looked up only in the system directory, never next to the application.
            this.m_LicenseFilePath = Path.Combine(System.Environment.SystemDirectory, "Renbevia.lic");
        }

        /// <summary>
        /// Validates the license file and throws an exception if there is a problem.
        /// </summary>
        public void ValidateLicense()
        {
            // Attempt to read the license file from the system directory.
            this.InitializeLicenseData();

            // Decode the license file and decrypt the start/end dates.
            this.DecodeLicenseData();

            // Validate the dates and throw an exception if there is a problem.
            DateTime l_Now = DateTime.Now;
            // DateTime.Now is already local time, so ToLocalTime returns the same value here.
            DateTime l_NowLocal = l_Now.ToLocalTime();
            DateTime l_StartDate = Utilities.UnixTimestampToDateTime(this.m_StartDate);
            DateTime l_EndDate = Utilities.UnixTimestampToDateTime(this.m_EndDate);

            // Both dates must fall within one calendar year of the current year. Garbage decoded
            // from a bad file usually fails here before the date comparisons.
            if (l_StartDate.Year > l_NowLocal.Year + 1 || l_StartDate.Year < l_NowLocal.Year - 1 || l_EndDate.Year > l_NowLocal.Year + 1 || l_EndDate.Year < l_NowLocal.Year - 1)
            {
                throw SExceptionFactory.Instance.CreateException(ExceptionBuilder.CreateException(Resources.LICENSE_FILE_CORRUPTED));
            }

            // In an unchecked context this uint subtraction wraps. An end date earlier than the
            // start date becomes a huge value and is rejected as corrupted too.
            if (this.m_EndDate - this.m_StartDate > this.m_LicenseLength)
            {
                throw SExceptionFactory.Instance.CreateException(ExceptionBuilder.CreateException(Resources.LICENSE_FILE_CORRUPTED));
            }

            // The bounds are inclusive: a time exactly equal to the start or end date passes both
            // checks.
            if (l_NowLocal < l_StartDate)
            {
                throw SExceptionFactory.Instance.CreateException(ExceptionBuilder.CreateException(string.Format(Resources.EVALUATION_LICENSE_NOT_BEGUN, l_StartDate.ToString("dddd, MMMM d (dd/MM/yy)"))));
            }

            if (l_NowLocal > l_EndDate)
            {
                throw SExceptionFactory.Instance.CreateException(ExceptionBuilder.CreateException(string.Format(Resources.EVALUATION_LICENSE_EXPIRED, l_EndDate.ToString("dddd, MMMM d (dd/MM/yy)"))));
            }
        }

        /// <summary>
        /// Concatenates 4 Bytes into an uint.
        /// <param name="A">The most significant byte.</param>
        /// <param name="B">The second most significant byte.</param>
        /// <param name="C">The second least significant byte.</param>
        /// <param name="D">The least significant byte.</param>
        /// <returns>An unsigned integer composed of the bytes</returns>.
        /// </summary>
        private uint BytesToUInt(byte A, byte B, byte C, byte D)
        {
            // Big-endian: A ends up in the top byte. Example: 1, 2, 3, 4 gives 0x01020304 =
            // 16909060.
            uint l_Value = A;
            l_Value = (l_Value << 8) + B;
            l_Value = (l_Value << 8) + C;
            l_Value = (l_Value << 8) + D;
            return l_Value;
        }

        /// <summary>
        /// Uses XOR to change the encrypted license into plaintext.
        /// </summary>
        private void DecodeLicenseData()
        {
            // Get the major version number of the license file.
            byte A = this.m_LicenseBinaryBuffer[0];
            byte B = this.m_LicenseBinaryBuffer[1];
            byte C = this.m_LicenseBinaryBuffer[2];
            byte D = this.m_LicenseBinaryBuffer[3];

            // The license tool produces bytes that are a little odd. Once you determine the correct 2 major bytes
            // you need to separate the minor version (I think) number from the result by subtracting it.
            this.m_Version = (ushort)((B * 256) + A - ((((C + 2) * 256) - D)));

            // The version formula can go negative, and the ushort cast wraps it modulo 65536.
            // Example: A=2, B=2, C=0, D=0 gives 514 - 512 = 2.
            switch (this.m_Version)
            {
                // Only version 2 is understood. Every other value, including wrapped garbage, is
                // reported as a corrupted file.
                case 2:
                    // The file uses xor encoding, these are the keys.
                    uint A1 = 1000789342;
                    uint A2 = 1682093944;
                    uint A3 = 275097285;
                    uint A4 = 2868580444;

                    // In this version of the license, the encrypted start/end dates are interleved in weird ways, we need to straighten 
                    // them out and then xor them in the proper order.

                    // Get the bytes that make up the special version of the start date.
                    A = this.m_LicenseBinaryBuffer[4];
                    // These positions must match the layout written by the license tool. Bytes 4
                    // to 27 at 16 distinct positions feed the four values. Bytes 5, 6, 11, 14, 16,
                    // 17, 21 and 24 are not read.
                    B = this.m_LicenseBinaryBuffer[15];
                    C = this.m_LicenseBinaryBuffer[8];
                    D = this.m_LicenseBinaryBuffer[18];

                    // Build the special version of the start date by concatenating the interleved bytes.
                    uint specialVersionOfStartDate = this.BytesToUInt(A, B, C, D);

                    // Get the bytes that make up the special version of the end date.
                    A = this.m_LicenseBinaryBuffer[19];
                    B = this.m_LicenseBinaryBuffer[7];
                    C = this.m_LicenseBinaryBuffer[23];
                    D = this.m_LicenseBinaryBuffer[20];
                    
                    // Build the special version of the end date by concatenating the interleved bytes.
                    uint specialVersionOfEndDate = this.BytesToUInt(A, B, C, D);

                    // Build the normal version of the start date by concatenating the interleved bytes.
                    A = this.m_LicenseBinaryBuffer[10];
                    B = this.m_LicenseBinaryBuffer[12];
                    C = this.m_LicenseBinaryBuffer[27];
                    D = this.m_LicenseBinaryBuffer[22];
                    this.m_StartDate = this.BytesToUInt(A, B, C, D);
                    
                    // Build the normal version of the end date by concatenating the interleved bytes.
                    A = this.m_LicenseBinaryBuffer[25];
                    B = this.m_LicenseBinaryBuffer[13];
                    C = this.m_LicenseBinaryBuffer[26];
                    D = this.m_LicenseBinaryBuffer[9];
                    this.m_EndDate = this.BytesToUInt(A, B, C, D);

                    // Now we use the A1 - A4 variables as the keys to xor the special versions of the start/end date, and then xor the 
                    // normal fields with the special start/end dates
                    specialVersionOfStartDate = specialVersionOfStartDate ^ A1;
                    specialVersionOfEndDate = specialVersionOfEndDate ^ A2;
                    this.m_StartDate = this.m_StartDate ^ A3;
                    this.m_EndDate = this.m_EndDate ^ A4;
                    // Each XOR must be done before this subtraction, since reordering changes the
                    // result. The uint subtraction wraps instead of failing when the special value
                    // is larger.
                    this.m_StartDate = this.m_StartDate - specialVersionOfStartDate;
                    this.m_EndDate = this.m_EndDate - specialVersionOfEndDate;
                    break;
                default:
                    // If we have a corrupted file, we can't determine what the major version is reliably. 
                    // While picking one version is slighly less hacky than restricting the available versions, 
                    // it makes the code much easier to read.
                    throw SExceptionFactory.Instance.CreateException(ExceptionBuilder.CreateException(Resources.LICENSE_FILE_CORRUPTED));
            }
        }

        /// <summary>
        /// Reads the binary license file from the system directory.
        /// </summary>
        private void InitializeLicenseData()
        {
            try
            {
                FileStream fileStream = new FileStream(this.m_LicenseFilePath, FileMode.Open, FileAccess.Read);
                // ReadByte returns -1 at end of stream, and the byte cast turns that into 255. A
                // file shorter than 28 bytes is therefore not rejected here. Bytes past 28 are
                // ignored.
                for (int i = 0; i < EvalLicense.LICENSE_FILESIZE; i++)
                {
                    this.m_LicenseBinaryBuffer[i] = (byte)fileStream.ReadByte();
                }

                fileStream.Close();
            }
            catch(Exception e)
            {
                // The original exception is only logged. The exception thrown to the caller
                // carries just the read-error message and the path.
                SLog.LogError(e);
                throw SExceptionFactory.Instance.CreateException(ExceptionBuilder.CreateException(Resources.LICENSE_FILE_READ_ERROR, this.m_LicenseFilePath));
            }
        }

        #region Fields
        /// <summary>
        /// Covers the 4 version bytes plus the 24 bytes holding the interleaved dates (indexes 4 to
        /// 27).
        /// </summary>
        private const uint LICENSE_FILESIZE = 28;

        /// <summary>
        /// Version of license file.
        /// </summary>
        private ushort m_Version;

        /// <summary>
        /// Time that evaluation license begis.
        /// </summary>
        private uint m_StartDate;

        /// <summary>
        /// Time that evaluation license expires.
        /// </summary>
        private uint m_EndDate;

        /// <summary>
        /// Time span of evaluation license.
        /// </summary>
        private uint m_LicenseLength;

        /// <summary>
        /// Buffer of license binary file.
        /// </summary>
        private byte[] m_LicenseBinaryBuffer;

        /// <summary>
        /// Full path to evaluation license file.
        /// </summary>
        private string m_LicenseFilePath;
        #endregion
    }
}
