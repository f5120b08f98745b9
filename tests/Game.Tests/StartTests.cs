using Xunit;

[Collection("Engine")]
public class StartTests
{
	[Fact]
	public void StartRunsFrames()
	{
		Assert.Equal(0, Program.Main(new[] { "--frames", "3" }));
	}
}
