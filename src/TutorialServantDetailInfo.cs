/*
 * Fills a tutorial servant panel from the servant table with minimum HP and ATK and a fixed level
 * of 1. The merge label reads "1 / N", where N is the ReqCard of the last level row for the
 * servant's rarity.
 */
using UnityEngine;

public class TutorialServantDetailInfo : MonoBehaviour
{
	[SerializeField]
	private UIImageLabel lvLabel;		// 레벨 라벨

	[SerializeField]
	private UIImageLabel hpLabel;		// HP 라벨

	[SerializeField]
	private UIImageLabel akLabel;		// 공격력 라벨

	[SerializeField]
	private UIImageLabel fusionLabel;	// 진화 라벨

	public void SetData(int servantID)
	{
		__Datatable.Servant servant = Datatable.Inst.dtServant[servantID];

		hpLabel.text = servant.Card_HP_Min.ToString ();
		akLabel.text = servant.Card_ATK_Min.ToString ();

		lvLabel.text = "1";

		_Datatable.ServantLV servantLV = Datatable.Inst.dtServantLV.FindLast ((obj) => servant.Card_Rarity == obj.Rarity);
		fusionLabel.text = "1 / " + servantLV.ReqCard.ToString ();
	}
}
