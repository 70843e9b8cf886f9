// Stand-in for TextMeshPro's TMP_TextInfo: what the last layout of a text found: its count of lines.
namespace TMPro
{
	public class TMP_TextInfo
	{
		public int lineCount;
	}
}
