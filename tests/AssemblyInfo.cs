// The tests share static state (Messenger.Default, the stand-ins' shared instances), so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
