using Xunit;

// The code under test keeps static state (settings store, registry, databases, stand-in devices),
// so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
