using Xunit;

// The Player's site connector, facade, app context and IoC container are process-wide singletons
// that tests of several parts point at their own sites and registries: test classes run one at a
// time, so that no test changes them under another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
