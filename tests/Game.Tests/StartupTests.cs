// The start-up job, as the README's start command runs it: a new user from an empty data folder,
// then a second start with the saved account, and a nickname the start menu refuses.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[Collection("Startup")]
public class StartupTests : IDisposable
{
	readonly string _data = Path.Combine(Path.GetTempPath(), "startup-tests-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		if (Directory.Exists(_data)) Directory.Delete(_data, true);
	}

	// Runs the start (stubs/Player) in its own process, as the README's command does.
	string Start(params string[] args)
	{
		var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
		info.ArgumentList.Add(typeof(Program).Assembly.Location);
		info.ArgumentList.Add("--data");
		info.ArgumentList.Add(_data);
		foreach (string a in args) info.ArgumentList.Add(a);
		using (Process p = Process.Start(info))
		{
			var error = p.StandardError.ReadToEndAsync();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			Assert.True(p.ExitCode == 0, output + error.Result);
			return output;
		}
	}

	[Fact]
	public void NewUserReachesHomeThenTheSavedAccountLogsInThroughIntro()
	{
		string first = Start("--frames", "3000", "--user", "Tester", "--dump");
		Assert.Contains("scene Provision", first);
		Assert.Contains("scene StartMenu", first);
		// The invitation code offered after sign-up is passed over: the prologue follows.
		Assert.Contains("scene StoryPlayer", first);
		Assert.Contains("Home [Scene, HomeSceneLogic]", first);
		Assert.EndsWith("scene: Home, user: Tester, level 1", first.Trim());
		Assert.True(File.Exists(Path.Combine(_data, "private.json")));

		string second = Start("--frames", "1500");
		Assert.Contains("scene Intro", second);
		Assert.DoesNotContain("scene StartMenu", second);
		Assert.DoesNotContain("scene Provision", second);
		Assert.DoesNotContain("Exception", second);
		Assert.EndsWith("scene: Home, user: Tester, level 1", second.Trim());
	}

	[Fact]
	public void AOneLetterNicknameIsRefused()
	{
		string output = Start("--frames", "1200", "--user", "T", "--dump");
		Assert.Contains("\"" + DatatableManagerText("STARTMENU_INVALIDNICKNAME") + "\"", output);
		Assert.EndsWith("scene: StartMenu", output.Trim());
		Assert.False(File.Exists(Path.Combine(_data, "private.json")));
	}

	// The English text of a UIText id (what the alert shows), from the multi-language sheet.
	static string DatatableManagerText(string id)
	{
		string sheet = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "dt", "ml.en.json"));
		string key = "[\"UIText.Text." + (int)Enum.Parse(typeof(UIText), id) + "\", \"";
		int start = sheet.IndexOf(key) + key.Length;
		return sheet.Substring(start, sheet.IndexOf('"', start) - start);
	}
}
