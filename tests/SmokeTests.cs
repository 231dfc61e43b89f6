using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelreTra.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void RunsInGbk()
        {
            Assert.Equal(936, Encoding.Default.CodePage);
        }
    }
}
