// The tests share 009's process-wide settings (ExpSettings loads and watches its file on first use),
// so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
