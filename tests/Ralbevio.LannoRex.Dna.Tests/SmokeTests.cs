using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void Runs()
		{
			Assert.True(true);
		}
	}
}
