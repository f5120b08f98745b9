/*
 * Scene logic for the dorm hub: on init it sets the team kind to squad and installs the default
 * back handler, and each dorm button's marker selects the scene to load.
 */
using UnityEngine;
using AL;

public class DormLogic : LSSceneLogic
{
	protected override void SceneInit ()
	{
		base.SceneInit ();
        LSUIHandler.Inst.kindOfTeam = KindOfTeam.SQUAD;

		SceneManager.Inst.SetDefaultBackbuttonDelegate ();
	}
	
	private void TouchBackButton (UIButton button)
	{
		SceneManager.Inst.BackSceneAsync (1, true);
	}
	
	private void TouchDromButton (UIButton button)
	{
        // Markers 0 to 4 each open one scene; any other marker does nothing.
        switch (button.marker)
        {
            case 0:
                SceneManager.Inst.LoadSceneAsync("Servants");
                break;

            case 1:
                SceneManager.Inst.LoadSceneAsync("FusionServantsSelect");
                break;

            case 2:
                SceneManager.Inst.LoadSceneAsync("SkillUPSelect");
                break;

            case 3:
                SceneManager.Inst.LoadSceneAsync("SellServants");
                break;

            case 4:
                SceneManager.Inst.LoadSceneAsync("ServantChange");
                break;
        }
	}

}
