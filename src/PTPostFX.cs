/// <summary>
/// Post effects PTMultiPostFX runs on the main camera.
/// </summary>
public enum PTPostFX
{
	Bloom,
	MaskedBlur,
	LUT
}
