using Xunit;

// The engine stand-in and the game keep static state (the scene, singletons, PlayerPrefs):
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
