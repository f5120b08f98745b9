/*
 * Checks whether a servant card can raise its skill level and runs the upgrade. setData finds the
 * cost row for the servant's attribute, skill and skill level, shows the cost item and gold, and
 * sums shortfalls into skillUPCondition: 2 for a missing item, 1 for missing gold.
 * TouchSkillUPButton maps a nonzero sum to a matching message. Otherwise it calls doSkillUp and,
 * on success, plays the upgrade animation and effect before SkillUPLogic.CustomInit refreshes the
 * scene.
 */
using UnityEngine;

public class SkillUPCondition : MonoBehaviour {
	[SerializeField]
	UIImageView itemImage;
	[SerializeField]
	UIView itemBlindImage;
	[SerializeField]
	UILabel itemNameLabel;
	[SerializeField]
	UIImageLabel GoldLabel;
	[SerializeField]
	UIButton SkillUPButton;
	[SerializeField]
	Transform BeforeTrans;
	[SerializeField]
	UIView AfterView;
	[SerializeField]
	SkillUPLogic mainLogic;
	[SerializeField]
	STParticleController skillUpEffect;

	/// <summary>
	/// 0 means the cost is met; 1 means gold is short, 2 the item is missing, 3 both. It stays 0
	/// when no cost row is found.
	/// </summary>
	int skillUPCondition = 0;
	
	public void setData( int cardID ) {
		skillUPCondition = 0;

		if (LSHandler.Inst.servants.ContainsKey ((long)cardID) && Datatable.Inst.dtServant.ContainsKey (LSHandler.Inst.servants [(long)cardID].idServant) ) {
			// The cost lookup falls back from most to least specific, always at the current skill
			// level: exact attribute and skill, then skill -1, then attribute -1, then both -1.
			_Datatable.SkillUpCost skillUP = Datatable.Inst.dtSkillUpCost.Find (obj =>
			                                         obj.Attribute == Datatable.Inst.dtServant [LSHandler.Inst.servants [(long)cardID].idServant].Attribute &&
			                                         obj.SkillGrade == LSHandler.Inst.servants [(long)cardID].iSkillLV &&
			                                         obj.SkillID == Datatable.Inst.dtServant [LSHandler.Inst.servants [(long)cardID].idServant].Skill);

			if (skillUP == null) {
				skillUP = Datatable.Inst.dtSkillUpCost.Find (obj =>
				                                                obj.Attribute == Datatable.Inst.dtServant [LSHandler.Inst.servants [(long)cardID].idServant].Attribute &&
				                                                obj.SkillGrade == LSHandler.Inst.servants [(long)cardID].iSkillLV &&
				                                                obj.SkillID == -1);
			}

			if (skillUP == null) {
				skillUP = Datatable.Inst.dtSkillUpCost.Find (obj =>
				                                                obj.Attribute == -1 &&
				                                                obj.SkillGrade == LSHandler.Inst.servants [(long)cardID].iSkillLV &&
				                                                obj.SkillID == Datatable.Inst.dtServant [LSHandler.Inst.servants [(long)cardID].idServant].Skill);
			}

			if (skillUP == null) {
				skillUP = Datatable.Inst.dtSkillUpCost.Find (obj =>
				                                                obj.Attribute == -1 &&
				                                                obj.SkillGrade == LSHandler.Inst.servants [(long)cardID].iSkillLV &&
				                                                obj.SkillID == -1);
			}

			if (skillUP != null) {
				if (Datatable.Inst.dtItem.ContainsKey (skillUP.Cost_Item)) {
					ResourceManager.Inst.LoadTexture (Datatable.Inst.dtItem [skillUP.Cost_Item].ThumbImage, (Texture texture) => {
						itemImage.image = texture;
					});

					itemNameLabel.text = Datatable.Inst.dtItem [skillUP.Cost_Item].Name;
					// Cleared first so a blind tint from a previous card does not remain when the
					// item is owned.
					itemBlindImage.backgroundColor = new Color (0.0f, 0.0f, 0.0f, 0.0f);

					if (LSHandler.Inst.items.ContainsKey (skillUP.Cost_Item) == false) {
						itemBlindImage.backgroundColor = new Color (1.0f, 0.0f, 0.0f, 0.5f);
						// The item shortfall adds 2 so it stays distinct from the gold shortfall
						// of 1; no item and too little gold give 3.
						++skillUPCondition;
						++skillUPCondition;
					} else if (LSHandler.Inst.items [skillUP.Cost_Item].iCount <= 0) {
						itemBlindImage.backgroundColor = new Color (1.0f, 0.0f, 0.0f, 0.5f);
						++skillUPCondition;
						++skillUPCondition;
					}
				}

				GoldLabel.text = skillUP.Cost_Gold.ToString ();

				if (skillUP.Cost_Gold > LSHandler.Inst.user.iGold) {
					GoldLabel.fontColor = new Color (1.0f, 0.0f, 0.0f, 1.0f);
					++skillUPCondition;
				} else {
					GoldLabel.fontColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
				}
			} else {
				// With no cost row, the item image, name and gold display are cleared.
				ResourceManager.Inst.LoadTexture (string.Empty, (Texture texture) => {
					itemImage.image = texture;
				});
				itemNameLabel.text = string.Empty;
				GoldLabel.text = string.Empty;
			}
		}
	}

	void TouchSkillUPButton( UIButton button )
	{

		// Shortfalls block the upgrade only outside the tutorial; during the tutorial the request
		// goes ahead with isProgress passed to doSkillUp.
		if (skillUPCondition > 0 && !TutorialManager.isProgress) {

			// Messages are SKILLUP_CONDITION_INCORRECT_1 plus skillUPCondition - 1: gold alone
			// uses the first and item shortfalls use the next two. Those also offer button 0 to
			// open the Atelier scene on its item tab, with button labels falling back to built-in
			// text when dtUIText lacks them.
			if (skillUPCondition > 1) {
				UIAlertView.ShowAlert (DatatableManager.GetUIText ((UIText)(UIText.SKILLUP_CONDITION_INCORRECT_1 + (skillUPCondition - 1))), 
			                      new string[] {
					Datatable.Inst.dtUIText.ContainsKey ((int)UIText.SKILLUP_ALERT_MAKE) ? Datatable.Inst.dtUIText [(int)UIText.SKILLUP_ALERT_MAKE].Text : "Make",
					Datatable.Inst.dtUIText.ContainsKey ((int)UIText.SKILLUP_ALERT_CLOSE) ? Datatable.Inst.dtUIText [(int)UIText.SKILLUP_ALERT_CLOSE].Text : "Cancel"
				}, (alertView, index) => {
					if (index == 0) {
						LSUIHandler.Inst.atelierTabType = AtelierTabType.Item;
						SceneManager.Inst.LoadSceneAsync ("Atelier");
					}
				}, 0);
			} else {
				SSAlertView.ShowConfirmAlertView ((UIText)(UIText.SKILLUP_CONDITION_INCORRECT_1 + (skillUPCondition - 1)), null);
			}

			return;
		}

		if (LSUIHandler.Inst.dicSceneData.ContainsKey ("SkillUP")) {
			SceneManager.Inst.ShowLoadingView (0.3f);

			LSHandler.Inst.doSkillUp ((int)LSUIHandler.Inst.dicSceneData ["SkillUP"], TutorialManager.isProgress, (obj) => {
				if (obj == null) {
					// The start position is saved so AfterView can be put back after it slides
					// onto BeforeTrans, grows to 1.5 and fades out.
					Vector3 initPos = AfterView.transform.localPosition;
					AfterView.ChangePositionAnimation(0.3f, BeforeTrans.localPosition.x, BeforeTrans.localPosition.y, UIView.AnimationCurveOption.EaseOut, () =>{
						AfterView.ChangeScaleAnimation(0.5f, 1.5f, 1.5f, UIView.AnimationCurveOption.EaseOut, null, null);
						AfterView.ChangeAlphaAnimation (0.5f, 0.0f, UIView.AnimationCurveOption.EaseOut, () =>{
							AfterView.transform.localPosition = initPos;
							AfterView.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
							AfterView.alpha = 1.0f;
							SceneManager.Inst.HideLoadingView();
							// The effect's first callback resumes the tutorial or calls
							// Mate.Inst.LoadMate, then CustomInit redraws the scene for the new
							// level.
							skillUpEffect.Play(() =>{
								if( TutorialManager.isProgress ) {
									TutorialManager.Inst.Resume();
								}else{
									Mate.Inst.LoadMate ( 32, 0 );
								}
								mainLogic.CustomInit();

							}, () =>{
								SoundManager.Inst.PlayEffect (SoundEffect.N_SKILL_UP);
							});
						}, null);
					}, null);
				} else {
					// On failure, obj is read as an error message string.
					SSAlertView.ShowConfirmAlertView ((string)obj, null);
					SceneManager.Inst.HideLoadingView();
				}
			});
		}
	}
	
}
