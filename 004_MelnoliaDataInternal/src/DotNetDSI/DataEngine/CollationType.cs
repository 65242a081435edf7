using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// The character type collation type.
    /// </summary>
    [ComVisible(false)]
    public enum CollationType : short
    {
        /// <summary>
        /// Invalid collation type.
        /// </summary>
        INVALID         = -1,
        /// <summary>
        /// Collation for English and most European languages.
        /// </summary>
        STANDARD        = 0,
        /// <summary>
        /// Collation for Chinese Traditional.
        /// </summary>
        BIG5HAN         = 1,
        /// <summary>
        /// Collation for Spanish Dictionary standard.
        /// </summary>
        DICTIONARY      =2,
        /// <summary>
        /// Binary string comparing.
        /// </summary>
        DIRECT          =3,
        /// <summary>
        /// Collation for Chinese Simplified.
        /// </summary>
        GB2312HAN       =4,
        /// <summary>
        /// Collation for collate alpha chars and ignore non-alpha chars.
        /// </summary>
        PHONEBOOK       =5,
        /// <summary>
        /// Collation for collate sounds alike.
        /// </summary>
        PHONETIC        =6,
        /// <summary>
        /// Collation for collate Pinyin.
        /// </summary>
        PINYIN          =7,
        /// <summary>
        /// Collation for German.
        /// </summary>
        REFORMED        =8,
        /// <summary>
        /// Collation for Korean.
        /// </summary>
        SEARCH          =9,
        /// <summary>
        /// Collation for collate by stroke for Chinese Simplified.
        /// </summary>
        STROKE          =10,
        /// <summary>
        /// Collation for collate by stroke for Chinese Traditional.
        /// </summary>
        TRADITIONAL     =11,
        /// <summary>
        /// Collation for collate by Unihan quadruple radical-stroke sequence.
        /// </summary>
        UNIHAN          =12,
        /// <summary>
        /// Minimum collation type value.
        /// </summary>
        MIN             =0,
        /// <summary>
        /// Maximum collation type value.
        /// </summary>
        MAX             =12,
        /// <summary>
        /// Same as <code>STANDARD</code>.
        /// </summary>
        DEFAULT         =0
    };
}
