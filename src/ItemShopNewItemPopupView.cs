/*
 * Popup announcing an item-shop entry. Show stores the data and, after a half-second Invoke, fills
 * the thumbnail, name, title and description, then starts the spinning emit image and the bling
 * jitter. Show and confirm both bump m_EffectGen and call CancelInvoke. This stops the repeating
 * invokes, and a rotation loop started under an older generation ends at its next lap.
 * StartRandomEffect01 plays a sprite animation and flashes whiteView opaque. It then swaps in the
 * daily sequential reward's image through SetRandomData, fades back, and starts the same looping
 * effects.
 */
using System;
using UnityEngine;

public class ItemShopNewItemPopupView : MonoBehaviour
{

	[SerializeField]
	private UILabel m_TitleLabel;
	[SerializeField]
	private UILabel m_StateLabel;
	[SerializeField]
	private UIView whiteView;
	[SerializeField]
	private UIImageView thumbnailImage;
	[SerializeField]
	private UIImageLabel countImageLabel;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UISpriteAnimationImageView randomEffect01;
	[SerializeField]
	private GameObject randomEffect02;
	[SerializeField]
	private UIImageView randomEffect02EmitImage;
	[SerializeField]
	private UIView randomEffect02Blings;

	private _Datatable.ItemShopPopup m_CurData;
	/// <summary>
	/// Generation counter; rotation callbacks compare it with the value captured when they started.
	/// </summary>
	private int m_EffectGen;

	public void Show(_Datatable.ItemShopPopup _data)
	{
		m_CurData = _data;

		m_EffectGen++;
		// Drops a pending SetNormalData and the repeating bling invoke from a previous showing.
		CancelInvoke();
		CustomInit();
		AnimationEffect.PopupShowAnimation(GetComponent<UIView>(), () => {
			
		});

	}
	
	private void CustomInit(){
		Invoke("SetNormalData", 0.5f);
	}

	private int SortCompare (_Datatable.DailyReward data1, _Datatable.DailyReward data2)
	{
		// Negative when data1 has the smaller Value, giving ascending order.
		return data1.Value - data2.Value;
	}

	private void TouchConfirmButton (UIButton button)
	{
		m_EffectGen++;
		CancelInvoke();
		AnimationEffect.PopupHideAnimation(GetComponent<UIView>(), () => {

		});
	}
	
	private void SetNormalData()
	{
		// The texture loads through a callback, while the name and text are set straight away.
		ResourceManager.Inst.LoadTexture(m_CurData.ThumbImage, (Texture tex) => {
			thumbnailImage.image = tex;
		});
		SetNameAndCountData();
		StartRandomEffect02();
	}

	private void SetRandomData ()
	{
		LSUIHandler.DailyReward todaysData = LSUIHandler.Inst.seqReward;
		
		// A reward type not listed here leaves the thumbnail unchanged; the text is still set from
		// m_CurData.
		switch (todaysData.type) {
		case LSUIHandler.DailyReward.DailyRewardType.Gold:
			thumbnailImage.SetTk2dImage("gold");
			break;
		case LSUIHandler.DailyReward.DailyRewardType.Crystal:
			thumbnailImage.SetTk2dImage("crystal");
			break;
		case LSUIHandler.DailyReward.DailyRewardType.Ticket:
			thumbnailImage.SetTk2dImage("ticket");
			break;
		case LSUIHandler.DailyReward.DailyRewardType.Item:
			ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(todaysData.id), (Texture tex) => {
				thumbnailImage.image = tex;
			});
			break;
		}
		SetNameAndCountData();
	}

	private void SetNameAndCountData(){
		nameLabel.text = m_CurData.Name;
		m_TitleLabel.text = m_CurData.Title;
		m_StateLabel.text = m_CurData.Desc;
	}
	
	private void StartRandomEffect01()
	{
		randomEffect01.gameObject.SetActive(true);
		randomEffect01.Play(0, () => {
			whiteView.ChangeAlphaAnimation(0.1f, 1f, UIView.AnimationCurveOption.Linear, () => {
				randomEffect01.gameObject.SetActive(false);
				SetRandomData();
				whiteView.PerformEvent(() => {
					whiteView.ChangeAlphaAnimation(0.1f, 0f, UIView.AnimationCurveOption.Linear, () => {
						StartRandomEffect02();
					});	
				}, 0.1f);
			});
		});
	}
	
	
	private void StartRandomEffect02()
	{
		randomEffect02.SetActive(true);
		
		Invoke("PlayRandomEffect02EmitImage", 0f);
		InvokeRepeating("PlayRandomEffect02Blings", 0.1f, 0.1f);
	}
	
	private void PlayRandomEffect02EmitImage()
	{
		int gen = m_EffectGen;
		// One full turn of −360 degrees every 2 s, restarted only if no Show or confirm has
		// happened since this lap began.
		randomEffect02EmitImage.ChangeRotateAnimation(2, -360, UIView.AnimationCurveOption.Linear, () => {
			if (gen == m_EffectGen)
				Invoke("PlayRandomEffect02EmitImage", 0);
		});
	}
	
	private void PlayRandomEffect02Blings()
	{
		// Integer Random.Range excludes the max, so the blings turn by a whole number of degrees
		// from −180 to 179 every 0.1 s.
		randomEffect02Blings.transform.Rotate(0, 0, UnityEngine.Random.Range(-180, 180));
	}
}
