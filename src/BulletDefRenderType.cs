/// <summary>
/// How a bullet's tracer is drawn.
/// </summary>
public enum BulletDefRenderType
{
	Mesh
}
