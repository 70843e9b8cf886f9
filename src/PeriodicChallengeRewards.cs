public class PeriodicChallengeRewards
{
}
