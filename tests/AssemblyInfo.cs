using Xunit;

// The tests share static state (settings, the session) and files, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
