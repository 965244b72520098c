using Xunit;

// The SNEBS, timer and server tests share one network namespace and the process's thread pool: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
