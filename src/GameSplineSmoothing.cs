/// <summary>
/// How a game spline is smoothed when it is baked into points.
/// </summary>
public enum GameSplineSmoothing
{
}
