using UnityEngine;
using System;

/// <summary>
/// Plays the merge LWF with the base and material servant cards put into its textures.
/// </summary>
public class FusionServantsRewardLWF : MonoBehaviour
{
	// lwf 이름
	private const string RewardLWFName = "fusion";

	// lwf 객체
	public SimpleLwfObject lwfRewardFusion;

	// 등장 애니메이션 종료 델리게이트
	public EndOfAnimationDelegateMethod endOfAnimationDelegate;

    private int ServantID;
    private int MaterialID;

	/**
	* 초기화 
	*/
	public void Init()
	{
        // IDs are stored before LoadLWF so LWFDataCallback can use them to swap textures.
        ServantID = LSUIHandler.Inst.fusionServant.ServantID;
        MaterialID = LSUIHandler.Inst.fusionMaterial;

		lwfRewardFusion.LoadLWF();
	}

	/**
	 * 아이템 리워드 Lwf 플레이
	 * @param servantID
	 */
	public void ShowRewardLWF(int servantID)
	{
		if(SoundManager.Inst != null)
		{
			SoundManager.Inst.PlayEffect(SoundEffect.CARD_FUSION, false, true);	
		}

		lwfRewardFusion.Play(0);
	}

	/**
	 * 아이템 리워드 Lwf 정지
	 */
	public void HideRewardLWF()
	{
		lwfRewardFusion.Stop(true);
	}

	public void SkipRewardLWF()
	{
		if(SoundManager.Inst != null)
		{
			SoundManager.Inst.StopAllEffect();	
		}
		// Skipping plays the LWF at 5x speed; the caller sets it back to 1 on the "info" event.
		lwfRewardFusion.speed = 5;
	}

	public void Pause()
	{
		lwfRewardFusion.Pause();
	}
	#region Delegate Method
	/**
	 * LWFData 에서 텍스쳐 치환 델리게이트 메소드
	 * @param data
	 */
	private void LWFDataCallback(LWF.Data data)
	{
        // Textures are swapped only when both the servant and the material are in dtServant;
        // otherwise the LWF keeps its own texture names.
        if(Datatable.Inst.dtServant.ContainsKey(ServantID) && Datatable.Inst.dtServant.ContainsKey(MaterialID)) 
		{
			//서브 (서번트)
			foreach(LWF.Format.Texture texture in data.textures)
			{
				if(texture.filename == "sub_card_atlas") 
				{
					texture.filename = Datatable.Inst.dtServant[MaterialID].CardImage;
				}

				if(texture.filename == "base_card_atlas") 
				{
					texture.filename = Datatable.Inst.dtServant[ServantID].CardImage;
				}

				//합성 카드 UI (fusion) -> 파일이 용량때문에 저장소에 로드 되게 수정
				if(texture.filename == RewardLWFName)
				{
					texture.filename = DatatableManager.GetUIImage( UIImageEnum.FUSION_CARD_UI );
				}
            }
        }
    }
    #endregion
    #region Delegate Declare
    public delegate void EndOfAnimationDelegateMethod();
    #endregion
}
