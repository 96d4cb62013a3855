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
      private const string initVector = "neprobouratelny8";
      // This constant is used to determine the keysize of the encryption algorithm
      private const int keysize = 256;

      public static string Encrypt(string plainText, string password)
      {
          var initVectorBytes = Encoding.UTF8.GetBytes(initVector);
          var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
          var keyAndIV = new PasswordDeriveBytes(password, null);
          var keyBytes = keyAndIV.GetBytes(keysize / 8);
          var symmetricKey = new RijndaelManaged();
          symmetricKey.Mode = CipherMode.CBC;

          var encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);
          var memoryStream = new MemoryStream();
          var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
          cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
          cryptoStream.FlushFinalBlock();
          var cipherTextBytes = memoryStream.ToArray();
          memoryStream.Close();
          cryptoStream.Close();
          return Convert.ToBase64String(cipherTextBytes);
      }

      public static string Decrypt(string cipherText, string password)
      {
          var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
          var cipherTextBytes = Convert.FromBase64String(cipherText);
          var keyAndIV = new PasswordDeriveBytes(password, null);
          var keyBytes = keyAndIV.GetBytes(keysize / 8);
          var symmetricKey = new RijndaelManaged();
          symmetricKey.Mode = CipherMode.CBC;
          var decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);
          var memoryStream = new MemoryStream(cipherTextBytes);
          var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
          var plainTextBytes = new byte[cipherTextBytes.Length];
          var len = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
          memoryStream.Close();
          cryptoStream.Close();
          return Encoding.UTF8.GetString(plainTextBytes, 0, len);
      }
  }
  }
