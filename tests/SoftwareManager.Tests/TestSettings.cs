using Xunit;

// The tests share the service's data folders and the product matrix file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
