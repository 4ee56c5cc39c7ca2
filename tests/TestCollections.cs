using Xunit;

namespace HotkeyConfig.Tests
{
    /// <summary>
    /// Tests that share the controller stand-in's file don't run in parallel.
    /// </summary>
    [CollectionDefinition("Controller", DisableParallelization = true)]
    public class ControllerCollection
    {
    }
}
