using Xunit;

namespace FlowInspector3.Tests
{
    public class ExtensionsTests
    {
        [Fact]
        public void NextWrapsFromTheLastValueToTheFirst()
        {
            Assert.Equal(EOLProcessStates.SETUP, EOLProcessStates.INIT.Next());
            Assert.Equal(EOLProcessStates.INIT, EOLProcessStates.COMPLETE.Next());
        }
    }
}
