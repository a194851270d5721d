using Xunit;

// the engines, pipe readers and servers of the tests block threads of their own: one test class at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
