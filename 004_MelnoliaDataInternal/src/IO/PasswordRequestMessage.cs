/*
 * Builds the password reply sent during authentication in one of four forms: plain text, a raw GSS
 * token, an MD5 digest salted with the user name, or a SHA-512 digest salted with a user salt.
 * Each constructor turns its input into one byte array. send writes that array with a type byte
 * and a length, and adds a NUL terminator except for GSS tokens. The digest forms share a
 * two-round hashing routine.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO
{
	/// <summary>
    /// This is an internal class and should not be used by applications.
    /// </summary>
    class PasswordRequestMessage : RequestMessage
    {
        /* A note about passwords.  SHA-512 password storage is supported alongside MD5,
         * which needs a bit more information about the server (the user salt).
         * So there is the other type of password message.
         */

        byte[] m_passwordBytes;
        /// <summary>
        /// True only for the GSS-token constructor; it drops the trailing NUL both from the length
        /// and from the stream.
        /// </summary>
        bool m_isGSS;

        public PasswordRequestMessage(String password)
        {
            m_passwordBytes = ProtocolUtils.EncodeUTF8(password);
        }

        public PasswordRequestMessage(byte[] gssToken) 
        {
            m_isGSS = true;
            m_passwordBytes = gssToken;
        }

        public PasswordRequestMessage(String user, String password, byte[] salt)
        {
            m_passwordBytes = PasswordRequestMessage.encode(user, password, salt);
        }

        public PasswordRequestMessage(byte[] userSalt, String password, byte[] salt)
        {
            m_passwordBytes = PasswordRequestMessage.encodeSHA512(userSalt, password, salt);
        }

        public override void send(VStream vStream)
        {
            vStream.SendChar((int)'p');
            // A 35-byte MD5 reply gives 4+35+1=40, while a 20-byte token gives 24.
            vStream.SendInteger4(sizeof(int) + m_passwordBytes.Length + (m_isGSS ? 0 : 1));
            vStream.Send(m_passwordBytes);
            if (!m_isGSS)
            {
                vStream.SendChar(0);
            }
        }

        public override MessageType Type
        {
            get { return MessageType.Password; }
        }

        public static byte[] encode(String user, String password, byte[] salt)
        {
            return PasswordRequestMessage.encode(user, password, salt, true, null);
        }

        public static byte[] encodeSHA512(byte[] userSalt, String password, byte[] salt)
        {
            return PasswordRequestMessage.encode(null, password, salt, false, userSalt);
        }

        /// <summary>
        /// The first round hashes the password bytes followed by either the UTF-8 user name (MD5)
        /// or userSalt (SHA-512), then renders the digest as lowercase hex. The second round hashes
        /// that hex text followed by salt. The result is "md5" or "sha512" plus the hex of the
        /// second digest. For MD5 that is 3+32=35 bytes, and for SHA-512 it is 6+128=134. On the
        /// SHA-512 path userSalt must be non-null, because its length is read.
        /// </summary>
        public static byte[] encode(String user,
                                    String password,
                                    byte[] salt,
                                    bool useMD5,
                                    byte[] userSalt)
        {
            HashAlgorithm digester;
            if (useMD5)
            {
                digester = new MD5CryptoServiceProvider();
            }
            else
            {
                digester = new SHA512CryptoServiceProvider();
            }

            byte[] passBytes = ProtocolUtils.EncodeUTF8(password);
            byte[] saltToUse;

            if (useMD5)
            {
                saltToUse = ProtocolUtils.EncodeUTF8(user);
            }
            else
            {
                saltToUse = userSalt;
            }

            byte[] hashMe = new byte[passBytes.Length + saltToUse.Length];


            passBytes.CopyTo(hashMe, 0);
            saltToUse.CopyTo(hashMe, passBytes.Length);

            byte[] firstPass = digester.ComputeHash(hashMe);

            StringBuilder firstPassStr = new StringBuilder();

            foreach (byte b in firstPass)
            {
                firstPassStr.Append(b.ToString("x2"));
            }

            // The first digest is hashed again as hex text, not as raw bytes.
            byte[] passWithSaltSuffix = ProtocolUtils.EncodeUTF8(firstPassStr.ToString());
            hashMe = new byte[passWithSaltSuffix.Length + salt.Length];

            passWithSaltSuffix.CopyTo(hashMe, 0);
            salt.CopyTo(hashMe, passWithSaltSuffix.Length);

            if (useMD5)
            {
                firstPassStr = new StringBuilder("md5");
            }
            else
            {
                firstPassStr = new StringBuilder("sha512");
            }

            // The same digester instance is reused for the second round.
            foreach (byte b in digester.ComputeHash(hashMe))
            {
                firstPassStr.Append(b.ToString("x2"));
            }

            return ProtocolUtils.EncodeUTF8(firstPassStr.ToString());
        }

        private const string C_lookup = "0123456789abcdef";
        private static char[] lookup = C_lookup.ToCharArray();

        /// <summary>
        /// Writes two lowercase hex characters per byte into hex starting at offset, covering the
        /// first len bytes; hex needs room for 2*len bytes.
        /// </summary>
        private static void bytesToHex(byte[] bytes, byte[] hex, int offset, int len)
        {
            int p = offset;
            int lastpos = len;
            for (int i = 0; i < lastpos; i++)
            {
                int b = bytes[i] & 0xff;
                int pos = b >> 4;
                hex[p++] = (byte)lookup[pos];
                pos = b & 0xf;
                hex[p++] = (byte)lookup[pos];
            }
        }
    }
}
