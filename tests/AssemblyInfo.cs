using Xunit;

// The engine stand-in and the app's settings are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
