using Xunit;

// Tests that run the engine stand-in's player loop share its static state, so they run one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}
