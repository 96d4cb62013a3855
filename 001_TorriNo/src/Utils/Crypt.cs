  /*
   * Encrypts text with Rijndael in CBC mode under a key derived from a password by PBKDF2 with
   * SHA-256, and returns Base64 of the salt, the IV and then the ciphertext. Decrypt reads that
   * same layout back, re-derives the key from the stored salt and decrypts the rest. Both methods
   * depend on the same saltSize, iterations and keysize; if any of these differ, the derived key
   * and the byte offsets no longer match.
   */
  using System;
  using System.IO;
  using System.Linq;
  using System.Security.Cryptography;
  using System.Text;

  namespace TorriNo.Utils
  {
  /// <summary>
  /// Use only for not sensetive information
  /// </summary>
  public static class Crypt
  {
      // Each text gets a random salt and IV, stored before its ciphertext
      private const int saltSize = 16;
      /// <summary>
      /// PBKDF2 iteration count used on both sides; texts encrypted under one value cannot be
      /// decrypted under another.
      /// </summary>
      private const int iterations = 100000;
      // This constant is used to determine the keysize of the encryption algorithm
      private const int keysize = 256;

      public static string Encrypt(string plainText, string password)
      {
          var salt = new byte[saltSize];
          RandomNumberGenerator.Create().GetBytes(salt);
          var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
          var keyDerivation = new Rfc2898DeriveBytes(password, salt, iterations, HashAlgorithmName.SHA256);
          // 256 / 8 = 32 key bytes.
          var keyBytes = keyDerivation.GetBytes(keysize / 8);
          var symmetricKey = new RijndaelManaged();
          symmetricKey.Mode = CipherMode.CBC;
          // The IV is the random one RijndaelManaged creates on construction; with the default
          // 128-bit block it is 16 bytes.
          var initVectorBytes = symmetricKey.IV;

          var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);
          var memoryStream = new MemoryStream();
          // Output layout is salt, then IV, then ciphertext, which Decrypt relies on when it
          // slices the buffer.
          memoryStream.Write(salt, 0, saltSize);
          memoryStream.Write(initVectorBytes, 0, initVectorBytes.Length);
          var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
          cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
          // Writes the padded last block; for a 5-byte text the output is 16 + 16 + 16 = 48 bytes,
          // or 64 Base64 characters.
          cryptoStream.FlushFinalBlock();
          var cipherTextBytes = memoryStream.ToArray();
          memoryStream.Close();
          cryptoStream.Close();
          return Convert.ToBase64String(cipherTextBytes);
      }

      public static string Decrypt(string cipherText, string password)
      {
          var cipherTextBytes = Convert.FromBase64String(cipherText);
          // The salt is the first saltSize bytes of the decoded input.
          var keyDerivation = new Rfc2898DeriveBytes(password, cipherTextBytes.Take(saltSize).ToArray(), iterations, HashAlgorithmName.SHA256);
          var keyBytes = keyDerivation.GetBytes(keysize / 8);
          var symmetricKey = new RijndaelManaged();
          symmetricKey.Mode = CipherMode.CBC;
          // The IV length comes from the default block size (128 / 8 = 16), matching what Encrypt
          // wrote.
          var initVectorBytes = cipherTextBytes.Skip(saltSize).Take(symmetricKey.BlockSize / 8).ToArray();
          var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);
          var start = saltSize + initVectorBytes.Length;
          var memoryStream = new MemoryStream(cipherTextBytes, start, cipherTextBytes.Length - start);
          var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
          // Sized to the whole input, which is always longer than the plaintext inside it.
          var plainTextBytes = new byte[cipherTextBytes.Length];
          var len = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
          memoryStream.Close();
          cryptoStream.Close();
          // Only the len bytes actually read are decoded.
          return Encoding.UTF8.GetString(plainTextBytes, 0, len);
      }
  }
  }
