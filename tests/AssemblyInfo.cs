using Xunit;

// WinForms under Mono and the shared loopback ports want one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
