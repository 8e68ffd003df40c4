/*
 * Encrypts and decrypts byte arrays with Rijndael at a 128-bit key and block size. Both methods
 * derive the key and IV with Rfc2898DeriveBytes from the same password, salt and 1000 iterations,
 * so their settings always match. EncryptionString encrypts only the file-name part of its input
 * and returns Base64 with '/' turned into '_'. DecryptionString undoes those steps in reverse
 * order.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class Encrypt_Decrypt
{
    public Encrypt_Decrypt( )
    {
    }


    // 暗号化
    public static Byte[] Encryption( Byte[] src)
    {
        RijndaelManaged rijndael = new RijndaelManaged();
        rijndael.KeySize = 128;          // 128bit cf.AES->blocksize=128bit 
        rijndael.BlockSize = 128;        // 128bit
        string password = "PASSWORD_PLACEHOLDER";
        string salt_str = "12345678";   // 8bytes = 64bit以上
        byte[] salt = Encoding.UTF8.GetBytes(salt_str);
        Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt);
        deriveBytes.IterationCount = 1000;
        // The key takes the first 16 derived bytes and the IV takes the next 16; Decryption reads
        // them in the same order, or its key and IV would differ.
        rijndael.Key = deriveBytes.GetBytes(rijndael.KeySize / 8);      // required 16bytes
        rijndael.IV  = deriveBytes.GetBytes(rijndael.BlockSize / 8);     // required 16bytes

        // 暗号化オブジェクトを作成
        ICryptoTransform encryptor = rijndael.CreateEncryptor();

        //暗号化する
        Byte[] dest = encryptor.TransformFinalBlock(src, 0, src.Length);

        // 作成したオブジェクトを開放する
        encryptor.Dispose();

        return dest;
    }


    // 複合化
    public static Byte[] Decryption( Byte[] src)
    {
        RijndaelManaged rijndael = new RijndaelManaged();
        rijndael.KeySize = 128;          // 128bit cf.AES->blocksize=128bit 
        rijndael.BlockSize = 128;        // 128bit
        string password = "PASSWORD_PLACEHOLDER";
        string salt_str = "12345678";   // 8bytes = 64bit以上
        byte[] salt = Encoding.UTF8.GetBytes(salt_str);

        Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt);
        deriveBytes.IterationCount = 1000;

        rijndael.Key = deriveBytes.GetBytes(rijndael.KeySize / 8);      // required 16bytes
        rijndael.IV = deriveBytes.GetBytes(rijndael.BlockSize / 8);     // required 16bytes

        //複合化オブジェクトを作成
        ICryptoTransform decryptor = rijndael.CreateDecryptor();

        //複合化する
        Byte[] dest = decryptor.TransformFinalBlock(src, 0, src.Length);

        //作成したオブジェクトを開放する
        decryptor.Dispose();

        return dest;
    }


    public static String EncryptionString(String str)
    {
        // Only the last path component is encrypted: "dir/a.png" becomes "a.png", so a round trip
        // returns the file name without its folder.
        Byte[] src = System.Text.Encoding.UTF8.GetBytes(Path.GetFileName(str));

        src = Encryption(src);
        String dest = System.Convert.ToBase64String(src);  // 改行なし
        // Base64 output can contain '/', which would read as a path separator; '+' and '=' are
        // left unchanged.
        dest = dest.Replace("/", "_");
        return dest;
    }

    public static String DecryptionString(String str)
    {
        String dest = str.Replace("_", "/");
        // Throws FormatException if the restored text is not valid Base64.
        Byte[] src =  System.Convert.FromBase64String(dest);
        src = Decryption(src);
        dest = System.Text.Encoding.UTF8.GetString(src);
        return dest;
    }
}
