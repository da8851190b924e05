using Xunit;

// WinForms under Mono keeps one native UI state: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
