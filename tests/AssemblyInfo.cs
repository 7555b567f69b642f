using Xunit;

// The settings store and the databases are static: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
