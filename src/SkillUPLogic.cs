/*
 * Scene logic for the skill-up screen: it reads the selected servant card from the "SkillUP" scene
 * data and fills the thumbnail, name, skill level label, before and after skill info and the cost
 * panel. CustomInit runs on scene start and again from SkillUPCondition after a successful
 * upgrade.
 */
using UnityEngine;

public class SkillUPLogic : LSSceneLogic {
	[SerializeField]
	ServantThumbnail servantThumbnail;
	[SerializeField]
	UILabel ServantNameLabel;
	[SerializeField]
	UIImageLabel ServantSkillLabel;
	[SerializeField]
	SkillUPSkillInfo BeforeInfo;
	[SerializeField]
	SkillUPSkillInfo AfterInfo;
	[SerializeField]
	UIView AfterView;
	[SerializeField]
	SkillUPCondition SkillUPCondition;
	[SerializeField]
	UIButton SkillUPButton;
	
	protected override void SceneInit () {
		base.SceneInit();
		
		SceneManager.Inst.SetDefaultBackbuttonDelegate();
		
		CustomInit();
	}

	public void CustomInit()
	{
		// Both states get the same title because the button is disabled at max skill level below.
		SkillUPButton.SetTitle (UIControl.UIControlState.Normal, DatatableManager.GetUIText (UIText.SKILLUP_BUTTON));
		SkillUPButton.SetTitle (UIControl.UIControlState.Disabled, DatatableManager.GetUIText (UIText.SKILLUP_BUTTON));

		if ( LSUIHandler.Inst.dicSceneData.ContainsKey ( "SkillUP" ) ) {
			// setData runs before the servant check below, so it handles a missing servant itself.
			SkillUPCondition.setData ((int)LSUIHandler.Inst.dicSceneData["SkillUP"]);

			// The scene data value is unboxed as int before widening to long; unboxing a boxed int
			// straight to long would throw InvalidCastException.
			if (LSHandler.Inst.servants.ContainsKey ((long)(int)LSUIHandler.Inst.dicSceneData ["SkillUP"]) && Datatable.Inst.dtServant.ContainsKey (LSHandler.Inst.servants [(long)(int)LSUIHandler.Inst.dicSceneData ["SkillUP"]].idServant)) {
				servantThumbnail.setData (LSHandler.Inst.servants [(long)(int)LSUIHandler.Inst.dicSceneData ["SkillUP"]].idServant, (LSHandler.Inst.user.uidLeader == (int)LSUIHandler.Inst.dicSceneData ["SkillUP"]));
				ServantSkillLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat ("{0} / {1}", LSHandler.Inst.servants[(long)(int)LSUIHandler.Inst.dicSceneData["SkillUP"]].iSkillLV, Datatable.Inst.dtServant[LSHandler.Inst.servants[(long)(int)LSUIHandler.Inst.dicSceneData["SkillUP"]].idServant].MaxSkillLevel);
				ServantNameLabel.text = Datatable.Inst.dtServant [LSHandler.Inst.servants [(long)(int)LSUIHandler.Inst.dicSceneData ["SkillUP"]].idServant].Name;

				// At or above MaxSkillLevel the button is disabled; level 5 of max 5 blocks it.
				if (LSHandler.Inst.servants [(long)(int)LSUIHandler.Inst.dicSceneData ["SkillUP"]].iSkillLV >= Datatable.Inst.dtServant [LSHandler.Inst.servants [(long)(int)LSUIHandler.Inst.dicSceneData ["SkillUP"]].idServant].MaxSkillLevel) {
					SkillUPButton.isDisabled = true;
				} else {
					SkillUPButton.isDisabled = false;
				}

				BeforeInfo.setData ((int)LSUIHandler.Inst.dicSceneData ["SkillUP"],
				                   LSHandler.Inst.servants [(long)(int)LSUIHandler.Inst.dicSceneData ["SkillUP"]].iSkillLV, Datatable.Inst.dtServant [LSHandler.Inst.servants [(long)(int)LSUIHandler.Inst.dicSceneData ["SkillUP"]].idServant].MaxSkillLevel);

				// AfterInfo previews one level up; at max level it receives MaxSkillLevel + 1.
				AfterInfo.setData ((int)LSUIHandler.Inst.dicSceneData ["SkillUP"],
				                   LSHandler.Inst.servants [(long)(int)LSUIHandler.Inst.dicSceneData ["SkillUP"]].iSkillLV + 1, Datatable.Inst.dtServant [LSHandler.Inst.servants [(long)(int)LSUIHandler.Inst.dicSceneData ["SkillUP"]].idServant].MaxSkillLevel);
			}
		}

		// TutorialManager.Inst is checked first, so this runs only while a tutorial manager exists
		// and a tutorial is in progress.
		if( TutorialManager.Inst && TutorialManager.isProgress) {
			TutorialManager.Inst.SetSceneInit();
		}
	}

	void TouchBackButton( UIButton button )
	{
		SceneManager.Inst.BackSceneAsync (1);
	}

	void TouchHelpButton( UIButton button )
	{
		if( TutorialManager.Inst != null ) {
			TutorialManager.Inst.StartSubTutorial( TutorialManager.Sub_Type.ServantSkillUpHelp );
		}
	}

}
