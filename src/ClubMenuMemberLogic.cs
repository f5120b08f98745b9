/*
 * Sets up the club member menu: on init it requests the guild raid feed, alerting only when that
 * call hands back an error key, and requests the user's guild details, hiding the loading view
 * once they arrive.
 */
using UnityEngine;

public class ClubMenuMemberLogic : LSSceneLogic {
	protected override void SceneInit() {
		base.SceneInit();

		// A non-null result is read as a server error key and turned into display text by
		// DatatableManager.GetServerErrorText; null means success and shows nothing.
		LSHandler.Inst.doGuildRaidFeed((subStoryClearResult) => {
			if(subStoryClearResult != null) {
				SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)subStoryClearResult));
			}
		});

		LSHandler.Inst.doGuildInfoDetail(LSHandler.Inst.user.uidGuild, (obj) => {
			SceneManager.Inst.HideLoadingView();
		});
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
	}

	void TouchBackButton(UIButton button) {
		SceneManager.Inst.BackSceneAsync();
	}

	void TouchClubMenuButton(UIButton button) {
		// The button's marker picks the destination: 0 opens ClubMine, 1 opens ClubRaidBoss, and
		// any other marker does nothing.
		switch(button.marker) {
			case 0:     
                SceneManager.Inst.LoadSceneAsync("ClubMine");			
			    break;
 			case 1 :
                SceneManager.Inst.LoadSceneAsync("ClubRaidBoss");
				break;
		}
	}
}
