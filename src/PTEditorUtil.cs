using UnityEngine;
using System.Diagnostics;
using System.Reflection;

public class PTEditorUtil
{
    /// <summary>
    /// Builds a coloured prefix from the caller's method, but the string is never output.
    /// </summary>
    public static void Log(string strMessage)
    {
        // a fairly smart way to step-back up the frame stack and output the class/function as the source of the log output
        StackFrame frame = new StackFrame(1, true);
        MethodBase m = frame.GetMethod();

        string str = "<color=cyan>[Editor] </color>";
        str += "<color=green>" + m.DeclaringType + "." +  m.Name + "() </color>";
    }
    /// <summary>
    /// Empty stubs with fixed return values, so callers compile outside the editor.
    /// </summary>
    public static void LabelObject(Vector3 vWorldPos, string strText, Color col)
    {        
    }
    public static bool DrawHeader(string text, string key, bool forceOn = false)
    {
        return true;
    }

    public static void BeginContents() { }
    public static void EndContents() { }
}
