/// <summary>
/// The club ranking scene.
/// </summary>
public class ClubRankingLogic : LSSceneLogic
{
	/// <summary>
	/// Opens the club ranking from the club menu, my club or the rank reward scene.
	/// </summary>
	public static void TouchRankingButtonFromOtherScene()
	{
		SceneManager.Inst.LoadSceneAsync("ClubRanking");
	}
}
