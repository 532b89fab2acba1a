using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Runs() { Assert.True(true); }
    }
}
