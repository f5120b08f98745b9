/*
 * Runs a prize wheel. A start tap asks the server for the prize and maps it to a 45° slot, then
 * Update spins the wheel through speed stages driven by the angle `z` and factor `f`. When the
 * spin is done, LastCycle creeps onto the slot and flashes the highlight. ShowReward then opens
 * the item popup or the servant card player, and either path ends in the delegate given to
 * SetData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RouletteBoard : MonoBehaviour {
	[SerializeField]private GameObject  sphere;
	[SerializeField]private BattleRewardItem itemPopup;
    [SerializeField]private GameObject _guideObject;

    [SerializeField] private UIImageView _rewardHighLight;
	[SerializeField] private JJRoulettePopup jjRoulettePopup;
    [SerializeField] private RoulettePin roulettePin;
    [SerializeField] private UIButton nextButton;


    ServantCardShopPlayer _servantCardShopPlayer;

    [SerializeField] private int		test;
	private int count = 0;
	private int dtItemIndex = 0;

    bool isPlay = false ;
    bool alreadyPlay = false;
	/// <summary>
	/// `z` is the total wheel angle in degrees, never reduced until LastCycle, and `f` is the speed
	/// factor that each stage reads.
	/// </summary>
	float totalCount = 0;
	float f = 1 ;
	float z = 90;

	int rotationCount = 8;
	int itemIndex = 4;
	float per = 1;

	private List<_Datatable.JJRouletteReward> _rewardList;
	System.Action _endofdelegate = null;
	/// <summary>
	/// True only during the opening acceleration stage.
	/// </summary>
	bool excelFlag = true;
	LSHandler.Reward _reward;

	System.Action _hideDelegate =  null;

	void Update () 
	{
		if(isPlay)
		{
			float tt = 0;
			// Acceleration grows with `z` itself. With f=2.5, z climbs from 360 at a rate of
			// 900°/s, and that rate keeps rising.
			if(excelFlag&&z>=360&&z<1080)
			{
				z+=z*Time.deltaTime*f;
			}else if(z>1080&&z<360*rotationCount){
				z +=360*Time.deltaTime*1.8f;
			}
			else{
				// Once the wheel has decelerated, speed is 360·(1−f) °/s. The stages give 792,
				// then 612, then 396, then 252 °/s as f moves from −1.2 to 0.3.
				z+=(360-360*f)*Time.deltaTime;
			}
			// Each branch below fires when `z` passes one more full turn beyond `rotationCount`
			// turns. With rotationCount=3, the thresholds are 1080°, 1440°, 1800°, 2160° and
			// 2520°.
			if(f>1 &&z>360*rotationCount&&excelFlag)
			{
				excelFlag = false;
				f = -1.2f;
			}
			else if(f!=-0.7f&&f!=-0.1f&&f!=0.3f&&z>360*(rotationCount+1)&&!excelFlag)
			{
				f = -0.7f;
			}
			else if(f!=-0.1f&&f!=0.3f&&f!=1&&z>360*(rotationCount+2)&&!excelFlag)
			{
				f = -0.1f;
			}
			else if(f!=0.3f&&f!=1&&z>360*(rotationCount+3)&&!excelFlag)
			{
				f = 0.3f;
			}
			else if(z>360*(rotationCount+4)&&!excelFlag)
			{

				StartCoroutine("LastCycle");
			}
			// `flag` hands rotation control to LastCycle, so Update stops writing the transform.
			if(f!=0  && !flag) transform.rotation  = Quaternion.Euler(new Vector3(tt, 0, -(z+ tt))); 
		}
	}

	bool flag = false ;

	IEnumerator LastCycle()
	{
		flag = true;
		// Brings `z` into [360, 720) so the final creep covers less than one turn.
		z = z%360+360;

		// Steps 1° per frame until the wheel reaches the won slot, at 45° per slot. For example,
		// dtItemIndex=2 gives a target of 630°, so the loop stops at 631°.
		while(z <= 360*2 - 45*dtItemIndex)
		{
			yield return null;
			z= z+1;
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, -z )); 

		}

		// Fades the highlight in, out and in again, playing the select sound after the first
		// fade-in. ShowReward runs one second after the last fade.
		_rewardHighLight.ChangeAlphaAnimation(0.3f, 1f, UIView.AnimationCurveOption.EaseIn, () =>
		{
			SoundManager.Inst.PlayEffect(SoundEffect.N_ROULETTE_SELECT , false , true);
			_rewardHighLight.ChangeAlphaAnimation(0.2f, 0f, UIView.AnimationCurveOption.EaseOut, () =>
			{
				_rewardHighLight.ChangeAlphaAnimation(0.3f, 1f, UIView.AnimationCurveOption.EaseIn, () =>
				{
					Invoke("ShowReward", 1);
				});
			});
		});

		f = 1 ;
		isPlay = false;

		yield return new WaitForSeconds(1f);
	}
		
	public void ShowReward()
	{
		// Both branches hide the roulette popup first and pass `_endofdelegate` on as the close
		// callback.
		switch(_reward.type)
        {
            case "Crystal":
            case "Gold":
            case "Ticket":
            case "Item":
				jjRoulettePopup.Hide();
                itemPopup.ShowReward(_reward, null, () => 
                {
                    if(_endofdelegate != null)	_endofdelegate();
                });
                break;
            case "Servant":
            case "ServantID":
				jjRoulettePopup.Hide();
                MakeServantCardShopPlayer();
                _servantCardShopPlayer.SetHideDelegate(() =>
				{
					if (_endofdelegate != null) _endofdelegate();
				});
        
                var longList = new List<long>();
                // The first value is parsed as the servant's numeric id.
                longList.Add(long.Parse(_reward.values[0]));
                _servantCardShopPlayer.Play(longList, _reward, ServantCardShopPlayer.Type.Crystal);
            	break;
        }
	}

	public void SetData(List<_Datatable.JJRouletteReward> rewardList , System.Action endofdelegate)
	{
		_rewardList = rewardList;
		_endofdelegate = endofdelegate;
	}

	public void SetHideDelegate(System.Action action)
    {
        _hideDelegate = action;
    }

	void TouchRewardPopup(UITapGestureRecognizer tap)
	{
        itemPopup.HideItem();
    }

    public bool RouletteIsPlay()
    {
        return isPlay;
    }

    public bool RouletteIsAlreadyPlay()
    {
        return alreadyPlay;
    }

	void TouchStartRoulette(UIButton  btn)
	{
		// `alreadyPlay` lets the wheel start only once; it is never reset here.
		if (alreadyPlay) return;

		SoundManager.Inst.PlayEffect(SoundEffect.SCENE_NEXT, false, true);
		alreadyPlay = true;
		nextButton.isDisabled = true;
		btn.isDisabled = true;
		SceneManager.Inst.ShowLoadingView(0.3f);

		LSHandler.Inst.doJJRouletteReward((callback) => 
		{
			SceneManager.Inst.HideLoadingView();

			// A null callback means the server call succeeded.
			if (callback == null)
			{
				if (LSHandler.Inst.rewards.Count > 0)
				{
					_reward = LSHandler.Inst.rewards[0];
					// The slot index is the matching table row ID. It is 0 if no row matches,
					// which puts the target at 720°.
					dtItemIndex = IndexChecker(_reward);
				}

				isPlay = true;
				alreadyPlay = true;
				_rewardHighLight.alpha = 0;
				f= 2.5f;
				z = 360;
				// These values reset the spin state read by Update, so each spin starts from the
				// acceleration stage.
				rotationCount = 3;
				itemIndex = 5;
				per = 1f;
				excelFlag = true;
			}
			else
			{
				SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText(callback.ToString()));
			}
		});
	}

	/// <summary>
	/// Gets the prize from the server and shows it at once, without spinning the wheel.
	/// </summary>
	public void ImmediatelyReward()
	{
		LSHandler.Inst.doJJRouletteReward((callback) =>
		{
			if (callback == null)
			{
				if (LSHandler.Inst.rewards.Count > 0)
				{
					_reward = LSHandler.Inst.rewards[0];
					ShowReward();
				}
			}
			else
			{
				SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText(callback.ToString()));
			}
		});
	}

	int IndexChecker(LSHandler.Reward oneReward)
	{
		// Currency rows match on type and quantity, and item rows on the parsed item id. Servant
		// rows match the servantTypeID of the owned servant whose id the reward carries.
		foreach (KeyValuePair<int, _Datatable.JJRouletteReward> item in Datatable.Inst.dtJJRouletteReward)
		{
			switch (item.Value.RwdType)
			{
				case "Crystal":
				case "Gold":
				case "Ticket":
					if (item.Value.RwdType.ToString() == _reward.type.ToString())
					{
						if(item.Value.RwdQt.ToString() == _reward.values[0].ToString())
                        {
                                return item.Value.ID;
                        } 
                    }
                    break;
                case "Item":
                        if (_reward.type == "Item")
                        {
                            if (int.Parse(item.Value.RwdValue) == int.Parse(_reward.values[0]))
                            {
                                return item.Value.ID;
                            }
                        }
                        break;
            	case "Servant":
        		case "ServantID":

                    if (item.Value.RwdType.ToString() == _reward.type.ToString() && LSHandler.Inst.servants.ContainsKey(long.Parse(_reward.values[0])))
       				{
						if (item.Value.RwdValue.Equals(LSHandler.Inst.servants[long.Parse(_reward.values[0])].servantTypeID.ToString()))
						{
							return item.Value.ID;
						}
					}
					break;
			}
		}
		return 0;
	}



    void MakeServantCardShopPlayer()
    {
        // Created once, on first need, and reused after that.
        if(_servantCardShopPlayer != null) return;

        _servantCardShopPlayer = Instantiate(Resources.Load<ServantCardShopPlayer>("prefab/animation/ServantCardShopPlayer"));

        Vector3 temV = _servantCardShopPlayer.transform.localPosition;	
		_servantCardShopPlayer.transform.parent = _guideObject.transform;

		// Keeps the prefab's local x and y and moves it to z −1100.
		_servantCardShopPlayer.transform.localPosition =  new Vector3(temV.x , temV.y , -1100);
        _servantCardShopPlayer.gameObject.SetActive(false);
    }

	public void TrigerPin()
	{
		// Tick sounds and pin movement play only while the wheel is spinning.
		if(!isPlay) return;

		roulettePin.StartPin();
		SoundManager.Inst.PlayEffect(SoundEffect.N_ROULETTE_TICK02 , false , true);
	}
}
