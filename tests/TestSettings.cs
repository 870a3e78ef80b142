// The tests share one X display (xvfb-run), which does not take windows from parallel test classes.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
