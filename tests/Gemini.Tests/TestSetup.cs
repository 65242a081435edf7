using Xunit;

// The apps share the host's static state, its database and their backup folders: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
