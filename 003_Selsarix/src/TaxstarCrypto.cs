using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Selsarix
{
    /// <summary>
    /// This class uses a symmetric key algorithm (Rijndael/AES) to encrypt and 
    /// decrypt data. As long as encryption and decryption routines use the same
    /// parameters to generate the keys, the keys are guaranteed to be the same.
    /// The class uses static functions with duplicate code to make it easier to
    /// demonstrate encryption and decryption logic. In a real-life application, 
    /// this may not be the most efficient way of handling encryption, so - as
    /// soon as you feel comfortable with it - you may want to redesign this class.
    /// </summary>
    public class TaxstarCrypto
    {
        #region

        /// <summary>
        /// Static function returns the TFN as an encrypted string
        /// using the passPhrase given as the secret key
        /// </summary>
        static public string Encrypt(string plainText,
                                     string passPhrase,
                                     string saltValue,
                                     string hashAlgirithm,
                                     int passwordIterations,
                                     string initVector,
                                     int keySize
                                    )
        {
            // Convert strings into byte arrays.
            // Let us assume that strings only contain ASCII values.
            // If strings contain Unicode values, use Encoding.Unicode or Encoding.UTF8 class to encode the string.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            // Salt and IV are encoded as ASCII, so any non-ASCII character becomes '?'. The IV
            // must encode to 16 bytes, the default 128-bit block, or CreateEncryptor throws.
            // Partnership passes 16 characters, so 16 bytes.
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // First, we must create a password, from which the key will be derived.
            // This password will be generated from the specified passphrase and
            // salt value.
            // Derive the password bytes from the passphrase and salt.
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase,
                                                                   saltValueBytes,
                                                                   hashAlgirithm,
                                                                   passwordIterations);

            // Use the password to generate pseudo-random bytes for the encryption
            // key. Specify the size of the key in bytes (instead of bits).
            byte[] keyBytes = password.GetBytes(keySize / 8);

            // Create uninitialized Rijndael encryption object.
            RijndaelManaged symmetricKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symmetricKey.Mode = CipherMode.CBC;

            // Generate encryptor from the existing key bytes and initialization
            // vector. Key size will be defined based on the number of the key
            // bytes.
            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

            // CryptoStream object is a pipe for data. It serves as an intermediary
            // connection between two ends. Incoming data is passed unaltered. To
            // encrypt data in our case,pipe supplied data through the encryptor
            // and configure the pipe to cache encrypted data in memory.
            MemoryStream memoryStream = new MemoryStream();
            // The key comes from GetBytes(keySize / 8), so a keySize of 256 gives a 32-byte key.
            CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                         encryptor,
                                                         CryptoStreamMode.Write);

            // Send incoming data through the "pipe."
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // Writes the final padded block; without this call the last block is missing from the
            // memory stream. With the default PKCS7 padding the output rounds up to the next
            // multiple of 16. A 9-byte TFN gives 16 bytes (24 base64 characters); a 16-byte input
            // gives 32 bytes.
            cryptoStream.FlushFinalBlock();

            // We finished encrypting the data, cached encrypted results are now in
            // the memory stream. Convert stream to bytes and release stream
            // resources.
            byte[] cipherTextBytes = memoryStream.ToArray();
            // The ciphertext is copied out of the memory stream before either stream is closed.
            memoryStream.Close();
            cryptoStream.Close();

            // Convert encrypted data into a base64-encoded string. This string can
            // now be safely sent over the network and/or stored in a text file.
            string cipherString = Convert.ToBase64String(cipherTextBytes);

            // Return cipher-text to caller.
            return cipherString;
        }

        /// <summary>
        /// Static function returns the TFN as a decrypted string
        /// using the passPhrase given as the secret key
        /// </summary>
        static public string Decrypt(string cipherText,
                                     string passPhrase,
                                     string saltValue,
                                     string hashAlgorithm,
                                     int passwordIterations,
                                     string initVector,
                                     int keySize
                                     )
        {
            // Convert strings defining encryption key characteristics into byte
            // arrays. Let us assume that strings only contain ASCII values.
            // If strings include Unicode characters, use Unicode, UTF7, or UTF8
            // encoding.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            // Salt and IV must be built exactly as in Encrypt, or the derived key and IV differ.
            // Convert.FromBase64String throws FormatException on text that is not base64.
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            // Convert our ciphertext into a byte array.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            // First, we must create a password, from which the key will be
            // derived. This password will be generated from the specified
            // passphrase and salt value. The password will be created using
            // the specified hash algorithm. Password creation can be done in
            // several iterations.
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase,
                                                                   saltValueBytes,
                                                                   hashAlgorithm,
                                                                   passwordIterations);

            // Use the password to generate pseudo-random bytes for the encryption
            // key. Specify the size of the key in bytes (instead of bits).
            byte[] keyBytes = password.GetBytes(keySize / 8);

            // Create uninitialized Rijndael encryption object.
            RijndaelManaged symmetricKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symmetricKey.Mode = CipherMode.CBC;

            // Generate decryptor from the existing key bytes and initialization
            // vector. Key size will be defined based on the number of the key
            // bytes.
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

            // Define cryptographic stream which reads and decrypts the data.
            CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

            // Since at this point we don't know what the size of decrypted data
            // will be, allocate the buffer long enough to hold ciphertext;
            // plaintext is never longer than ciphertext.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            // Padding is stripped during the read, so the returned count is the plaintext length.
            // Only that many bytes are decoded below; the rest of the buffer is unused. A key that
            // does not match can throw CryptographicException here, which the Partnership loader
            // catches.
            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

            memoryStream.Close();
            cryptoStream.Close();

            // Return decrypted string.
            string plainText = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);

            return plainText;
        }
        #endregion

        #region random salt
        /// <summary>
        /// Fills a new buffer with random bytes from RNGCryptoServiceProvider. A length of zero or
        /// less yields one byte: createRandomSalt(0) returns 1 byte, createRandomSalt(8) returns 8.
        /// </summary>
        public static byte[] createRandomSalt(int Length)
        {
            byte[] saltBytes;
            if (Length >= 1)
            {
                saltBytes = new byte[Length];
            }
            else
            {
                saltBytes = new byte[1];
            }

            System.Security.Cryptography.RNGCryptoServiceProvider myRNG = new System.Security.Cryptography.RNGCryptoServiceProvider();
            myRNG.GetBytes(saltBytes);

            return saltBytes;
        }
        #endregion

    }
}
