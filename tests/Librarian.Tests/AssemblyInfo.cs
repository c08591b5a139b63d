using Xunit;

// The program keeps its state in statics (the main form's instance, the clipboard tracker, the
// settings) and in one registry, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
