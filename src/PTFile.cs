/*
 * Persists byte payloads under Unity's persistent data folder in an encrypted, checksummed format
 * and reads them back. Save first keeps the previous file as a ".backup" copy. It then writes an
 * 8-byte IV, a one-byte zero-pad count, a 16-byte MD5 of the plaintext and the DES-encrypted data.
 * Loading tries the main file and then the backup, and returns null when neither decrypts and
 * matches its hash. GetBytes and GetString convert strings to and from raw UTF-16 code units for
 * the string overloads.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;
using System.Linq;

using System.Security.Cryptography;
public class PTFile
{
    private static TalroLor s_Log = TalroLor.Create("PTFile");

    /// <summary>
    /// The path is built by plain concatenation with '/', so the name may contain subfolders but
    /// must be relative. Every save, load and existence check goes through here.
    /// </summary>
    public static string GetSavePath(string path)
    {
        string fullPath = Application.persistentDataPath + "/" + path;
        return fullPath;
    }

    /// <summary>
    /// Unlike the other members this is an instance method. It checks only the main file, not its
    /// ".backup" copy, so it can return false while a load would still succeed from the backup.
    /// </summary>
    public bool FileExists( string fileName )
    {
        string fullPath = GetSavePath( fileName );
        FileInfo fi = new FileInfo(fullPath);
        return fi.Exists;
    }


    /// <summary>
    /// Its ASCII bytes are the DES key on both save and load, and DES needs exactly 8 key bytes.
    /// Changing this string makes every file written earlier fail to load.
    /// </summary>
    public static string s_keyGenText = "11111111";
	
    /// <summary>
    /// DES block and IV size in bytes, and also the multiple that the zero padding rounds the data
    /// up to.
    /// </summary>
    static int s_cryptoIVSize = 8;
	
    /// <summary>
    /// MD5 digest length, which fixes the size of the hash slot in the header.
    /// </summary>
    static int s_MD5HashSize = 16;


    /// <summary>
    /// Strings are stored as raw UTF-16 code units via GetBytes, so they must be read back with
    /// LoadString rather than decoded as text.
    /// </summary>
    public static void Save( string fileName, string data )
    {
        Save(fileName, GetBytes(data));
    }

    /// <summary>
    /// ToArray copies the whole buffer whatever the Position is. It also works after the stream is
    /// closed, which PTKeyValueStore.Save relies on.
    /// </summary>
    public static void Save( string fileName, MemoryStream data )
    {
        Save(fileName, data.ToArray());
    }
	
    /// <summary>
    /// The old file becomes the backup before the new one is created, so a failed write still
    /// leaves the previous save loadable through LoadInternal's fallback. Any older backup is
    /// deleted first because MoveTo fails when the target exists.
    /// </summary>
    public static void Save( string fileName, byte[] data )
    {
        string fullPath = GetSavePath(fileName);
		
        string backupFullPath = fullPath + ".backup";
			
        FileInfo fileInfo = new FileInfo(fullPath);
		
        if (fileInfo.Exists)
        {
            FileInfo backupInfo = new FileInfo(backupFullPath);
            if (backupInfo.Exists)
            {
                backupInfo.Delete();
            }
			
            fileInfo.MoveTo(backupFullPath);
            fileInfo = new FileInfo(fullPath);	
        }
		
        // A fresh random IV on every save means identical data gives different file bytes.
        RandomNumberGenerator rng = RandomNumberGenerator.Create();
        byte[] IV = new byte[s_cryptoIVSize];
        rng.GetBytes(IV);
		
        DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();
        desCrypto.Key = System.Text.Encoding.ASCII.GetBytes(s_keyGenText);
        desCrypto.IV = IV;
        desCrypto.Padding = PaddingMode.PKCS7;
        ICryptoTransform encryptor = desCrypto.CreateEncryptor();
		
		
        // When data is null nothing is written. The old file has already been moved to the backup,
        // so the next load falls back to it.
        if ( data != null && encryptor != null )
        {
            using (FileStream fs = File.Create(fullPath))
            {
                fs.Write(IV, 0, IV.Length);
				
                // Example: 21 bytes gives 21 % 8 = 5, so Padding is 3 and 24 bytes go through the
                // cipher. PKCS7 then adds a full 8-byte block, making 32 bytes of ciphertext.
                // AttemptLoad strips the same 3 zeros after decrypting.
                int Padding = 0;
                if ( (data.Length)%8 != 0 ) { Padding = ( 8-(data.Length)%8 ); }
				
                fs.WriteByte((byte)Padding);
				
                MD5 md5 = MD5.Create();
                // The hash covers the unpadded plaintext, which is what AttemptLoad recomputes
                // after trimming.
                byte[] hash = md5.ComputeHash( data );
                fs.Write( hash, 0, s_MD5HashSize );
				
                using (CryptoStream cs = new CryptoStream(fs, encryptor, CryptoStreamMode.Write))
                {
                    cs.Write(data, 0, data.Length);
					
                    for (int i = 0; i < Padding; i++)
                    {
                        cs.WriteByte(0);	
                    }
					
					
                    // Writes the final PKCS7 block; without it the tail of the data would be
                    // missing from the file.
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                fs.Close();
            }
        }
    }
	
    public static string LoadString( string fileName )
    {
        MemoryStream ms = LoadInternal(fileName);
        if (null != ms)
        {
            string str = GetString(ms.ToArray());
            return str;
        }
        return null;
    }
	
    public static byte[] Load( string fileName )
    {
        MemoryStream ms = LoadInternal(fileName);
        if (null != ms)
        {
            byte[] bytes = ms.ToArray();
            return bytes;
        }
        return null;
    }
	
    /// <summary>
    /// Position is reset because AttemptLoad returns the stream positioned at its end after filling
    /// it.
    /// </summary>
    public static MemoryStream LoadFileToMemoryStream( string fileName )
    {
        MemoryStream ms = LoadInternal(fileName);
        if (null != ms)
        {
            ms.Position = 0;
        }
        return ms;
    }
	
    /// <summary>
    /// Falls back to the backup when the main file is missing, too short, fails to decrypt or fails
    /// its hash. If both fail the result is null.
    /// </summary>
    static MemoryStream LoadInternal( string fileName )
    {
        string fullPath = GetSavePath(fileName);
        MemoryStream memStr = AttemptLoad(fullPath);
        if (null == memStr)
        {
            // Try backup
            string backupFullPath = fullPath + ".backup";
            memStr = AttemptLoad(backupFullPath);
        }
        return memStr;
    }
	
    /// <summary>
    /// Reads the header in the order Save wrote it: IV, pad count, hash. A short header, an
    /// out-of-range pad count, any exception or a hash mismatch all give null, so callers can't
    /// tell these cases apart.
    /// </summary>
    private static MemoryStream AttemptLoad( string fileNameWithFullPath )
    {
        FileInfo fileInfo = new FileInfo( fileNameWithFullPath );
        if ( fileInfo.Exists )
        {
            int Padding = 0;
			
            try
            {
                using (FileStream fs = new FileStream(fileNameWithFullPath, FileMode.Open, FileAccess.Read))
                {
                    byte[] IV = new byte[s_cryptoIVSize];
					
                    if ( fs.Read(IV, 0, s_cryptoIVSize) != s_cryptoIVSize )
                    {
                        return null;
                    }
					
					
                    Padding = fs.ReadByte();
                    // Save never writes more than 7 pad bytes, so a larger value cannot come from
                    // a file Save wrote.
                    if ( Padding < 0 || Padding > 7 )
                    {
                        return null;
                    }
					
                    byte[] hash = new byte[s_MD5HashSize];
                    if ( fs.Read( hash, 0, hash.Length ) != s_MD5HashSize )
                    {
                        return null;
                    }
					
					
                    DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();
                    desCrypto.Key = System.Text.Encoding.ASCII.GetBytes(s_keyGenText);
                    desCrypto.IV = IV;
                    desCrypto.Padding = PaddingMode.PKCS7;
                    ICryptoTransform decryptor = desCrypto.CreateDecryptor();
					
                    // Decrypts the rest of fs, which starts after the 25 header bytes.
                    CryptoStream crypto = new CryptoStream(fs, decryptor, CryptoStreamMode.Read);
                    try
                    {
                        MemoryStream ms = new MemoryStream();
						
                        byte[] data = new byte[2048];
                        int bytesRead = 0;
                        while ((bytesRead = crypto.Read(data, 0, data.Length)) > 0)
                        {
                            ms.Write(data, 0, bytesRead);
                        }
						
                        // Trims only when more than Padding bytes came out. A shorter result is
                        // kept whole and is then checked against the hash.
                        if ( ms.Length > Padding )
                        {
                            ms.SetLength(ms.Length - Padding );
                        }
						
						
                        // Check md5
                        MD5 md5 = MD5.Create();
                        // GetBuffer can be longer than the data, so the trimmed length is passed
                        // explicitly.
                        byte[] md5hash = md5.ComputeHash( ms.GetBuffer(), 0, (int)ms.Length );
                        for ( int i = 0; i < s_MD5HashSize; ++i )
                        {
                            if ( md5hash[i] != hash[i] )
                            {
                                ms.Dispose();
                                return null;
                            }
                        }
                        return ms;
                    }
                    finally
                    {
                        if (crypto != null)
                        {
                            crypto.Dispose();
                        }
                    }
                }
            }
            catch ( System.Exception )
            {
            }
        }
        return null;
    }
	
    /// <summary>
    /// Copies each char's two bytes with no encoding step; for example, "ab" becomes 4 bytes.
    /// </summary>
    public static byte[] GetBytes( string str )
    {
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }
	
    /// <summary>
    /// Expects an even byte count as produced by GetBytes; each pair of bytes becomes one char.
    /// </summary>
    public static string GetString( byte[] bytes )
    {
        char[] chars = new char[bytes.Length/sizeof(char)];
        System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
        return new string(chars);
    }
}
