// The engine stand-in is one process-wide scene, so test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
