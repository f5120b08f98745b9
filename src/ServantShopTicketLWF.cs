/*
 * Plays a ticket LWF whose ticket texture is one of three shop ticket images, chosen by iTicket.
 * The first Init builds the image list, loads the LWF and registers the "ani02" and "change"
 * events. Later Inits only swap the "ticket01_atlas" texture. During loading, LWFDataCallback
 * replaces placeholder texture names, so the list and the index are set before LoadLWF. Stop ends
 * playback and raises endOfAnimationDelegate, and EndOfLwf routes the LWF's own end to Stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServantShopTicketLWF : MonoBehaviour
{
	// LWF 객체
	[SerializeField]
	private SimpleLwfObject lwfTicket;

	// 등장 애니메이션 종료 델리게이트
	public EndOfAnimationDelegateMethod endOfAnimationDelegate;

	public ChangeTicketDelegateMethod changeTicketDelegate;

	// 티켓 이미지 종류 목록
	private List<string> ticketImageNames = new List<string>();

	// 티켓 글씨 이미지
	[SerializeField]
	private UIImageEnum lwf01UIImage = UIImageEnum.SHOP_SERVANT_TICKET_UI_01;
	[SerializeField]
	private UIImageEnum lwf02UIImage = UIImageEnum.SHOP_SERVANT_TICKET_UI_02;

	/// <summary>
	/// This indexes ticketImageNames and is clamped to 0..2 on every Init, so Init(5) uses 2 and
	/// Init(-1) uses 0.
	/// </summary>
	private int iTicket;

	private List<long> uidServants;
	private int curIndex;
	private string curCardImageName;
	private int curRarityIndex;
	private bool isInit;

	/**
	 * 초기화
	 * @param iTicket
	 */
	public void Init(int iTicket)
	{
		// After the first Init, only the ticket texture is replaced, so handlers are not added
		// twice and the LWF is not loaded again.
		if (isInit)
		{
			iTicket = Mathf.Clamp(iTicket, 0, ticketImageNames.Count - 1);
			this.iTicket = iTicket;
			lwfTicket.ChangeTexture("ticket01_atlas", ticketImageNames[iTicket]);
		}
		else
		{
			ticketImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.SHOP_TICKET_00));
			ticketImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.SHOP_TICKET_01));
			ticketImageNames.Add(DatatableManager.GetUIImage(UIImageEnum.SHOP_TICKET_02));

			iTicket = Mathf.Clamp(iTicket, 0, ticketImageNames.Count - 1);
			this.iTicket = iTicket;
			lwfTicket.LoadLWF();
			// When the "ani02" event fires and the ticket index is 0, playback jumps to frame 74.
			// For other tickets it continues as it is.
			lwfTicket.AddEventHandler("ani02", delegate (LWF.Movie movie, LWF.Button button)
			{
				if (this.iTicket == 0)
				{
					// 티켓 당첨된 경우에만 재생
					lwfTicket.Play(74);
				}
			});
			// The "change" event is forwarded to changeTicketDelegate if one is set. It is read
			// when the event fires, so it can be assigned after Init.
			lwfTicket.AddEventHandler("change", delegate (LWF.Movie movie, LWF.Button button)
			{
				if (changeTicketDelegate != null)
				{
					changeTicketDelegate();
				}
			});

			isInit = true;
		}
	}

	/**
	 * 루프 재생 
	 */
	public void Play()
	{
		lwfTicket.Play(0);
	}

	/**
	 * 종료
	 */
	public void Stop()
	{
		lwfTicket.Stop(true);

		if (endOfAnimationDelegate != null)
		{
			endOfAnimationDelegate();
		}
	}

	#region Delegate Method
	/**
	 * LWFData 에서 텍스쳐 치환 델리게이트 메소드
	 * @param data
	 */
	private void LWFDataCallback(LWF.Data data)
	{
		foreach (LWF.Format.Texture texture in data.textures)
		{
			// Each texture matches at most one placeholder. Names that match none are left as they
			// are.
			if (texture.filename == "ticket_01")
			{
				texture.filename = DatatableManager.GetUIImage(lwf01UIImage);
				continue;
			}
			else if (texture.filename == "ticket_02")
			{
				texture.filename = DatatableManager.GetUIImage(lwf02UIImage);
				continue;
			}
			else if (texture.filename == "ticket01_atlas")
			{
				texture.filename = ticketImageNames[iTicket];
				continue;
			}
		}
	}

	/**
	 * LWF 애니메이션 종료 처리
	 * @param lwf
	 */
	private void EndOfLwf(SimpleLwfObject lwf)
	{
		Stop();
	}
	#endregion

	#region Delegate Declare
	public delegate void EndOfAnimationDelegateMethod();
	public delegate void ChangeTicketDelegateMethod();
	#endregion
}
