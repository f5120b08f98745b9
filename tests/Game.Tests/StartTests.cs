using Xunit;

public class StartTests
{
	[Fact]
	public void StartRunsFrames()
	{
		Assert.Equal(0, Program.Main(new[] { "--frames", "3" }));
	}
}
