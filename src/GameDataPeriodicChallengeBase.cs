public class GameDataPeriodicChallengeBase
{
}
