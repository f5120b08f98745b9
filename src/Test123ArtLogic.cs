/*
 * Art test scene logic: after base setup, it reveals the top and bottom bars when each instance
 * exists.
 */
using UnityEngine;
using AL;

public class Test123ArtLogic : LSSceneLogic
{
    protected override void SceneInit()
    {
        base.SceneInit();

        if((bool)TopBar.Inst)
        {
            TopBar.Inst.HideAnimation(false);
        }

        if((bool)BottomBar.Inst)
        {
            BottomBar.Inst.HideAnimation(false);
        }
    }
}
