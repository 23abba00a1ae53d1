using Xunit;

// The game keeps its state in statics and the stand-in has one world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
