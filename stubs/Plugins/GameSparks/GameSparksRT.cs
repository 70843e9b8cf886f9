// Stand-in for GameSparks (the game's server SDK): the real-time namespace, which the game imports and
// calls nothing from; real-time sessions need the server, so none is offered.
namespace GameSparks.RT
{
	public static class GameSparksRT
	{
	}
}
