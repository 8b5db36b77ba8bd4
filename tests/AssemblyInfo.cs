using Xunit;

// The engine stand-in and GameState are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
