/*
 * Writes debug messages to the Unity console, prefixed with the caller's file and line, and both
 * Write methods are compiled only into PT_DEBUG builds. TalroLor instances are named module
 * loggers that register themselves with PTLog when constructed. Each one reads its module's
 * minimum level from PTSettings on its first write, drops lower-level messages and adds the module
 * name to what it prints.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;


//============================================================================
/**
 *  Class to log out debug messages to the debug console
*/
public class PTLog 
{
	private static Dictionary<string, TalroLor> s_ModuleLogs = new Dictionary<string, TalroLor>();
	// used by GUI
	public static string[] s_aLogLevelColours = { 
		"white",		// Verbose,
		"cyan",			// VerboseIntermediate,
		"white",		// Info,
		"cyan",			// InfoIntermediate,
		"green",		// Network,
		"cyan",			// NetworkIntermediate,
		"yellow",		// Warning,
		"orange",		// WarningIntermediate,
		"yellow",		// Assert,
		"red",		// AssertIntermediate,
		"orange",	// Error,
		"red" };	// ErrorIntermediate

	/// <summary>
	/// With the Conditional attribute, calls are removed entirely from builds without PT_DEBUG,
	/// including evaluation of their arguments.
	/// </summary>
	[Conditional("PT_DEBUG")]
	public static void Write( string strMessage, PTLogLevel eLevel = PTLogLevel.Info)
	{
		// Get running function
		string strFileName = null;
		int iLineNumber = 0;
		// Frame 1 is the caller of Write. Its file name can be null without debug symbols, and
		// then the message is printed with no file prefix.
		StackFrame frame = new StackFrame(1,true);
		if ( frame != null )
		{
			strFileName = frame.GetFileName();
			iLineNumber = frame.GetFileLineNumber();
			if ( strFileName != null )
			{
				strFileName = Path.GetFileName(strFileName);
			}
		}
		
		string strFileInfo = string.Empty;
		if ( strFileName != null )
		{
			strFileInfo = strFileName + " (" + iLineNumber + "):";
		}
		
		strFileInfo += strMessage;
		
		// Only Warning and Error have their own console methods; every other level goes to
		// Debug.Log.
		if ( eLevel == PTLogLevel.Warning )
		{
			Debug.LogWarning(strFileInfo);
		}
		else if ( eLevel == PTLogLevel.Error )
		{
			Debug.LogError(strFileInfo);
		}
		else
		{
			Debug.Log(strFileInfo);
		}
	}

	public static void RegisterModuleLog(string strName, TalroLor log)
	{
		// Dictionary.Add throws if the name is already registered, so each module name can be
		// registered only once.
		s_ModuleLogs.Add(strName, log);
	}
}

public class TalroLor
{
	private string 		m_strModuleName = string.Empty;
	private bool		m_bInited = false;
	private PTLogLevel 	m_eLogLevel;
	
	// Use Create!
	private TalroLor( string strModuleName )
	{
		m_strModuleName = strModuleName;
		PTLog.RegisterModuleLog( strModuleName, this );
	}
	
	public static TalroLor Create( string strName )
	{
        return null;
	}
	
	[Conditional("PT_DEBUG")]
	public void Write( string strMessage, PTLogLevel eLevel=PTLogLevel.Info)
	{
		// lazily fetch the log level for this module from the settings
		if ( ! m_bInited )
		{
			// The level is fetched once and cached, so changes to the setting after the first
			// write are not seen.
			m_eLogLevel = PTSettings.GetInstance().GetModuleLogLevel(m_strModuleName);
			m_bInited = true;
		}

		//! Filter debug through log level
		if ( eLevel < m_eLogLevel )
		{
			// Levels compare by enum order, so a message below the module's level is dropped
			// before any formatting.
			return;
		}

		// Get running function
		String strFileName = null;
		int iLineNumber = 0;
		System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(1,true);
		if ( frame != null )
		{
			strFileName = frame.GetFileName();
			iLineNumber = frame.GetFileLineNumber();
			if ( strFileName != null )
			{
				strFileName = Path.GetFileName(strFileName);
			}
		}

		String strFileInfo = string.Empty;
		if ( strFileName != null )
		{
			strFileInfo = strFileName + " (" + iLineNumber + ") ";
		}	

		strFileInfo = strFileInfo + m_strModuleName + ": " + strMessage;
		
		if ( eLevel == PTLogLevel.Warning )
		{
			UnityEngine.Debug.LogWarning(strFileInfo);
		}
		else if ( eLevel == PTLogLevel.Error )
		{
			UnityEngine.Debug.LogError(strFileInfo);
		}
		else
		{
			UnityEngine.Debug.Log(strFileInfo);
		}
	}
}
