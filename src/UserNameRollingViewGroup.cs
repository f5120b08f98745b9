/*
 * Keeps several UserNameRollingView instances switching in step by setting their alpha from one
 * shared clock instead of their own timers. StartAnimation begins in the Name phase, and
 * ToggleAnimation flips the phase every 1.5 seconds and resets fTime. Update then cross-fades each
 * active view in the list. Add registers only views that report a trophy.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserNameRollingViewGroup : MonoBehaviour {
	public enum ShowType
	{
		None,
		Name,
		Trophy,
	};
	
	private ShowType showType;
	private float fTime;

    private List<UserNameRollingView> lists = new List<UserNameRollingView>();
	
    // ----------------------------------------------------------------------------------------------
    // MonoBehaviour START
    // ----------------------------------------------------------------------------------------------
	void Update()
	{
		if(showType == ShowType.None)
		{
			return;
		}
		
		fTime += Time.deltaTime;
		
		ShowType usingShowType;
		float alpha;
		// Each phase first fades the previous part out over 0.2 seconds, then fades the new part
		// in. For example, just after a switch to Trophy, fTime 0.1 shows the name at alpha 0.5,
		// fTime 0.3 shows the trophy at 0.5, and from 0.4 on the trophy stays at 1.
		if(fTime < 0.2f)
		{
			usingShowType = showType == ShowType.Name ? ShowType.Trophy : ShowType.Name;
			alpha = (0.2f - fTime) / 0.2f;
		}
		else if(fTime < 0.4f)
		{
			usingShowType = showType;
			alpha = (fTime - 0.2f) / 0.2f;
		}
		else
		{
			usingShowType = showType;
			alpha = 1f;
		}

        foreach (UserNameRollingView obj in lists)
        {
            if (!obj.gameObject.activeInHierarchy)
            {
                continue;
            }

            if (usingShowType == ShowType.Name)
            {
                obj.ShowName(alpha);
            } else
            {
                obj.ShowTrophy(alpha);
            }
        }
	}
    // ----------------------------------------------------------------------------------------------
    // MonoBehaviour END
    // ----------------------------------------------------------------------------------------------

    // ----------------------------------------------------------------------------------------------
    // group Animation Set 함수 START
	public void StartAnimation(bool restart = true)
	{
		// With restart set to false, a running cycle is left alone. Otherwise the cycle is reset
		// to the Name phase and the timer is restarted.
		if(IsInvoking("ToggleAnimation") && !restart)
		{
			return;
		}
		
		showType = ShowType.Name;
		fTime = 0;
		
		CancelInvoke("ToggleAnimation");
		InvokeRepeating("ToggleAnimation", 1.5f, 1.5f);
	}
	
	private void ToggleAnimation()
	{
		showType = showType == ShowType.Name ? ShowType.Trophy : ShowType.Name;
		fTime = 0f;
	}

    // ----------------------------------------------------------------------------------------------
    // group Animation Set 함수 END


	public void Add(GameObject go)
	{
		UserNameRollingView obj = go.GetComponentInChildren<UserNameRollingView>();
		
		if (obj == null)
		{
			return;
		}
		
		int index = lists.FindIndex(delegate(UserNameRollingView _obj) {
			return _obj == obj;
		});

        // A view with no trophy is dropped if it was already listed, and a playable view that is
        // already listed is not added a second time.
        if (!obj.IsPlayable())
        {
            if (index >= 0)
            {
                lists.RemoveAt(index);
            }
            return;
        }

		if (index >= 0)
		{
			return;
		}
		
		lists.Add(obj);
	}
}
