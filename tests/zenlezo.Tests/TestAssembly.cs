using Xunit;

// The program keeps its state in static fields (Program.masterStorage, Program.dataStorage, ...),
// so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
