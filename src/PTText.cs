using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localised strings by text block and string ID. A block is the PTTextBlock resource of that name:
/// one already registered (as PTXmlResourceContainer.Load leaves it), else loaded on first use from
/// the container file for the current language ("name_xx_YY"), else from the plain "name" file.
/// </summary>
public static class PTText
{
	public const string k_missingText = "[MISSING!]";

	private static Dictionary<string, PTTextBlock> s_blocks = new Dictionary<string, PTTextBlock>();

	/// <summary>
	/// The string, or the missing marker when the block or the string isn't there.
	/// </summary>
	public static string Get( string block, string strID )
	{
		PTTextBlock textBlock = GetBlock( block );
		if ( textBlock == null || string.IsNullOrEmpty( strID ) )
		{
			return k_missingText;
		}

		string text = textBlock.GetString( strID );
		if ( text == null )
		{
			return k_missingText;
		}
		return text;
	}

	/// <summary>
	/// Drops every block in use, so each is loaded again, in the current language, when next asked
	/// for.
	/// </summary>
	public static void ReloadAllBlocks()
	{
		foreach ( string block in s_blocks.Keys )
		{
			PTXmlResources.Instance.Remove( block );
		}
		s_blocks.Clear();
	}

	public static void UnregisterBlockAndUnload( string block )
	{
		s_blocks.Remove( block );
		PTXmlResources.Instance.Remove( block );
	}

	private static PTTextBlock GetBlock( string block )
	{
		if ( string.IsNullOrEmpty( block ) )
		{
			return null;
		}

		PTTextBlock textBlock;
		if ( s_blocks.TryGetValue( block, out textBlock ) )
		{
			return textBlock;
		}

		textBlock = PTXmlResources.Instance.Get( block ) as PTTextBlock;
		if ( textBlock == null )
		{
			if ( !PTXmlResourceContainer.Load( block + "_" + PTLanguages.GetCurrentLanguageID() ) )
			{
				PTXmlResourceContainer.Load( block );
			}
			textBlock = PTXmlResources.Instance.Get( block ) as PTTextBlock;
			if ( textBlock == null )
			{
				return null;
			}
		}

		textBlock.TransferToDictionary( GetPlatformName() );
		s_blocks[block] = textBlock;
		return textBlock;
	}

	private static string GetPlatformName()
	{
		if ( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			return "ios";
		}
		return "android";
	}
}
