using UnityEngine;
using System.IO;
using System.Text;
using System.Security.Cryptography;

// This class wraps the cloud save interface on a given platform allowing us to
// mimic save / load behaviour with the same keys.

public class PTCloudFile
{
	static TalroLor s_Log = TalroLor.Create( "PTCloudFile" );
	public const GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy c_conflictResolutionStrategy = GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseUnmerged;

	/// <summary>
	/// The DES key is the ASCII bytes of this string, so it must stay exactly 8 characters.
	/// Changing it makes existing saves unreadable.
	/// </summary>
	public static string s_keyGenText = "11111111";		// don't modify without remembering to fix crypto save/load that depend on it below
	static int s_cryptoIVSize = 8;
	static int s_MD5HashSize = 16;
	static byte[] s_queuedCloudSaveData = null;
	static byte[] s_retrievedCloudSaveData = null;

	//*****************************************************************************
	// Platform independent API
	//*****************************************************************************
	public static void Save( string fileName, MemoryStream ms )
	{
		Save( fileName, ms.ToArray() );
	}

	/// <summary>
	/// File layout: 8-byte IV, 1 byte of zero-pad count, 16-byte MD5 of the unpadded data, then DES
	/// ciphertext (PKCS7) of the data plus the zero padding.
	/// </summary>
	public static void Save( string fileName, byte[] data )
	{		
		RandomNumberGenerator rng = RandomNumberGenerator.Create();
		
		byte[] IVKey = new byte[ s_cryptoIVSize ];
		rng.GetBytes( IVKey );
		
		DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
		desProvider.Key = Encoding.ASCII.GetBytes( s_keyGenText );
		desProvider.IV = IVKey;
		desProvider.Padding = PaddingMode.PKCS7;

		ICryptoTransform encryptor = desProvider.CreateEncryptor();
		
		if( data != null && encryptor != null )
		{
			// some platforms seem to get excceptions when loading files filled with nulls..
			int NUM_FOR_PADDING = 8;
			int numberOfNullsToPadWith = 0;
			if( data.Length % NUM_FOR_PADDING != 0 )
			{
				// Example: 13 bytes get 3 zeros, making 16. PKCS7 then adds one more full block,
				// giving 24 bytes of ciphertext.
				numberOfNullsToPadWith = NUM_FOR_PADDING - ( data.Length % NUM_FOR_PADDING );
			}
			
			// The capacity is only an initial size; the stream grows past it.
			using( MemoryStream ms = new MemoryStream( data.Length + IVKey.Length + numberOfNullsToPadWith ) )
			{
				ms.Write( IVKey, 0, IVKey.Length );

				// Always 0 to 7. The loader rejects any other value.
				ms.WriteByte( (byte)numberOfNullsToPadWith );
				
				MD5 md5 = MD5.Create();
				byte[] MD5Hash = md5.ComputeHash( data );
				ms.Write( MD5Hash, 0, s_MD5HashSize );
				
				using( CryptoStream csEncrypt = new CryptoStream( ms, encryptor, CryptoStreamMode.Write ) )
				{
					csEncrypt.Write( data, 0, data.Length );
					
					for( int i = 0; i < numberOfNullsToPadWith; ++ i )
					{
						csEncrypt.WriteByte( (byte)0 );
					}
					
					// The final block must be flushed before ms is read. The save happens inside
					// the using, because disposing the CryptoStream also closes ms.
					csEncrypt.FlushFinalBlock();

					Platform_Specific_Save( fileName, ms );
				}
				
				ms.Dispose();
			}
		}
	}
	
	public static MemoryStream LoadToMemoryStream( string fileName )
	{
		// Reads whatever SetRetrievedCloudSave last stored, whatever fileName is.
		MemoryStream ms = Platform_Specific_Load( fileName );
		if( ms != null )
		{
			ms.Seek( 0, SeekOrigin.Begin );
			int numberOfNullsToPadWith = 0;
			try
			{
				// Returns null on a short header, a bad pad count, a hash mismatch or any
				// exception.
				byte[] IVKey = new byte[ s_cryptoIVSize ];
				if( ms.Read( IVKey, 0, s_cryptoIVSize ) != s_cryptoIVSize ) return null;
				
				numberOfNullsToPadWith = ms.ReadByte();
				if( numberOfNullsToPadWith < 0 || numberOfNullsToPadWith > 7 )
				{
					return null;
				}
				
				byte[] MD5Hash = new byte[s_MD5HashSize];
				if( ms.Read( MD5Hash, 0, MD5Hash.Length ) != s_MD5HashSize ) return null;
				
				DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
				desProvider.Key = Encoding.ASCII.GetBytes( s_keyGenText );
				desProvider.IV = IVKey;
				desProvider.Padding = PaddingMode.PKCS7;
				
				ICryptoTransform decryptor = desProvider.CreateDecryptor();
				
				using( CryptoStream csDecrypt = new CryptoStream( ms, decryptor, CryptoStreamMode.Read ) )
				{
					MemoryStream outStream = new MemoryStream();
					
					byte[] buffer = new byte[2048];
					int bytesRead = 0;
					
					while( (bytesRead = csDecrypt.Read( buffer, 0, buffer.Length )) > 0 )
					{
						outStream.Write( buffer, 0, bytesRead );
					}
					
					// remove the padded nulls
					if( outStream.Length > numberOfNullsToPadWith )
					{
						outStream.SetLength( outStream.Length - numberOfNullsToPadWith );
					}
					
					MD5 md5 = MD5.Create();
					// GetBuffer can be longer than the data, so the length is passed explicitly.
					byte[] compareHash = md5.ComputeHash( outStream.GetBuffer(), 0, (int)( outStream.Length ) );
					
					for( int i = 0; i < s_MD5HashSize; ++ i )
					{
						// either the save file is corrupt or it's been tampered with
						if( compareHash[i] != MD5Hash[i] )
						{
							outStream.Dispose();
							return null;
						}
					}
					
					outStream.Seek( 0, SeekOrigin.Begin );			
					
					return outStream;
				}
			}
			catch( System.Exception )
			{
				// swallow any exceptions and keep on going
			}
		}
		
		return null;
	}

	public static void Delete( string fileName )
	{
		Platform_Specific_Delete( fileName );
	}

	//-----------------------------------------------------------------------------
	// Platform specific save / load / delete
	//-----------------------------------------------------------------------------
	static void Platform_Specific_Save( string fileName, MemoryStream ms )
	{
		// The commit happens later, in the open callback. A second Save before it runs replaces
		// what gets written.
		s_queuedCloudSaveData = ms.ToArray();
		RequestCloudSaveWrite();
	}

    static MemoryStream Platform_Specific_Load( string fileName )
    {
		byte[] data = s_retrievedCloudSaveData;
		if( data != null && data.Length > 0 )
		{
			return new MemoryStream( data );
		}

		return null;
    }

	static void Platform_Specific_Delete( string fileName )
	{
		// Deletes the single cloud slot, whatever fileName is.
		RequestCloudSaveDelete();
	}

	/// <summary>
	/// Sets the retrieved cloud save file. This is called from the callback after requesting a read.
	/// </summary>
	/// <param name="data">Data.</param>
	public static void SetRetrievedCloudSave( byte[] data )
	{
		s_retrievedCloudSaveData = data;
	}

    //-----------------------------------------------------------------------------
    // GPGS specific request code
    //-----------------------------------------------------------------------------

	/// <summary>
	/// Request a cloud file write.
	/// </summary>
	public static void RequestCloudSaveWrite()
	{
		// Asynchronous: CloudSaveOpenedForSave performs the actual commit.
		GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution( "savedata.dat", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, c_conflictResolutionStrategy, CloudSaveOpenedForSave );
	}

	/// <summary>
	/// Called when the cloud save opened for save. Attempts to write the data to the cloud if successful.
	/// </summary>
	/// <param name="status">Status.</param>
	/// <param name="game">Game.</param>
	static void CloudSaveOpenedForSave( GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game )
	{
		// A failed open is dropped without a retry. The queued data stays until the next Save.
		if( status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success )
		{
			byte[] data = s_queuedCloudSaveData;
			
			GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder builder = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder().WithUpdatedDescription( "Saved Game at " + System.DateTime.Now );
			
			GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate updatedMetadata = builder.Build();
			
			GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.CommitUpdate( game, updatedMetadata, data, CloudSaveWritten );
		}
	}

	/// <summary>
	/// Called once a cloud save has been written.
	/// </summary>
	/// <param name="status">Status.</param>
	/// <param name="game">Game.</param>
	static void CloudSaveWritten( GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game )
	{
		if( status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success )
		{
		}
	}

	/// <summary>
	/// Request a cloud file delete.
	/// </summary>
	public static void RequestCloudSaveDelete()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution( "savedata.dat", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, c_conflictResolutionStrategy, CloudSaveOpenedForDelete );
	}

	/// <summary>
	/// Called when the cloud save opened for delete. Attempts to delete the file if successful.
	/// </summary>
	/// <param name="status">Status.</param>
	/// <param name="game">Game.</param>
	static void CloudSaveOpenedForDelete( GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game )
	{
		if( status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success )
		{
			// delete
			GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.Delete( game );
		}
	}
}
