public class PeriodicChallengeData
{
}
