using Xunit;

// Tests that use the engine stand-in's global state (objects, Time, scenes) run one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}
