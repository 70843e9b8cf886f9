using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;

//=============================================================================
/**
PT customised debug helpers
asserts are annotated to only generate code in PT_DEBUG build.
gets the calling function and file name to generate more useful data.
*/
public class PTDebug : MonoBehaviour
{
	// throws when the condition fails, without logging
	[Conditional("PT_DEBUG")]
	public static void Assert( bool bCondition )
	{
		if ( ! bCondition )
		{
			// Thrown without a message; only the stack trace shows where it came from.
			throw new System.Exception();
		}
	}

	/// <summary>
	/// Conditional, so in builds without PT_DEBUG the calls are removed and the arguments are never
	/// evaluated.
	/// </summary>
	[Conditional("PT_DEBUG")]
	public static void Error(String message)
	{
	}

	// checks for it to be false, and then reports and logs the assert
	[Conditional("PT_DEBUG")]
	public static void Assert(bool bCondition, String strInfo)
	{		
		if(!bCondition)
		{
			// Frame 1 is the caller of Assert, so the report names that caller rather than this
			// method.
			StackFrame frame = new StackFrame(1, true);
			MethodBase method = frame.GetMethod();
			string fileName = frame.GetFileName();
			int lineNumber = frame.GetFileLineNumber();
			// The file name can be null when no debug symbols are present; then only the method is
			// shown.
			if (fileName != null)
			{
				fileName = Path.GetFileName(fileName) + "(" + lineNumber + ")";
			}
			else
			{
				fileName = string.Empty;
			}

			if(PTSettings.GetInstance().OnScreenDebugEnabled == true)
			{
				PTOnScreenAsserts errors =(PTOnScreenAsserts)PTOnScreenAsserts.GetInstance();
				if(errors != null)
				{
					errors.DisplayAssert(strInfo, method.DeclaringType + "." + method.Name + "\n" + fileName);		
				}
			}

			UnityEngine.Debug.Log("***************************************************************************************************************");
			UnityEngine.Debug.Log("ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT ASSERT");
			UnityEngine.Debug.Log( fileName + " " + method.DeclaringType + "." + method.Name + "() ASSERT: " + strInfo );
			UnityEngine.Debug.Log("***************************************************************************************************************");
		}
	}


	// could come from a nonPT_DEBUG build.
    public static void DrawCircle(UnityEngine.Vector3 vPos, UnityEngine.Color col, float fRadius)
    {
        UnityEngine.Vector3 vLastPos = UnityEngine.Vector3.zero;
        UnityEngine.Vector3 vCurrPos = UnityEngine.Vector3.zero;
        const int iSteps = 32;
        for(int i = 0; i<iSteps; i++)
        {
            // i / 16 * PI, so 32 steps cover one full turn. The loop stops before i = 32, so the
            // segment from the last point back to the first is not drawn.
            float fAngle = (float)i/((float)iSteps * 0.5f) * (float)Math.PI;
            
            vLastPos = vCurrPos;
            vCurrPos.x = vPos.x + UnityEngine.Mathf.Sin(fAngle)*fRadius;
            vCurrPos.z = vPos.z + UnityEngine.Mathf.Cos(fAngle)*fRadius;
            // The circle is drawn flat on the y = 0 plane, whatever the y of vPos.
            vCurrPos.y = 0.0f;
           

            if ( i > 0 )
            {
            UnityEngine.Debug.DrawLine(vLastPos, vCurrPos, col);
            }
        }
    }
}
