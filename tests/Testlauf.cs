using Xunit;

// System.Drawing under Mono (libgdiplus) and the serial-port stand-in are not safe to use from parallel test classes.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
