using UnityEngine;

public class ServantDetailDetailInfo : MonoBehaviour {

    [SerializeField] UIImageLabel LVLabel;
    [SerializeField] UIImageLabel HPLabel;
    [SerializeField] UIImageLabel AKLabel;
    [SerializeField] UIImageLabel FusionLabel;
    [SerializeField] UIImageView rareImage;
    
    private static Color redColor = Color.red;
    private static Color whiteColor = Color.white;

	public void setData(long cardID) {
		if(LSHandler.Inst.servants.ContainsKey(cardID)) {
			HPLabel.text = LSHandler.Inst.servants[cardID].multipleHP.ToString();
			HPLabel.fontColor = LSHandler.Inst.servants[cardID].hpMultipleValue > 1 ? redColor : whiteColor;

			AKLabel.text = LSHandler.Inst.servants[cardID].multipleATK.ToString();
			AKLabel.fontColor = LSHandler.Inst.servants[cardID].atkMultipleValue > 1 ? redColor : whiteColor;

			if(Datatable.Inst.dtServant.ContainsKey(LSHandler.Inst.servants[cardID].idServant)) {
				
				// 최대 진화치를 구하는 부분
				int targetFusion = 0;

				// 서번트가 아닐 때
				if(Datatable.Inst.dtServantType[Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].typeID].Type != (int)ServantType.Servant) {

					// 해당 서번트의 희귀도에 맞는 서번트 LV을 Dt에서 찾아옴 -> 조건에 맞는 서번트 LV을 보유하는 마지막 원소
					_Datatable.ServantLV findServantLV = Datatable.Inst.dtServantLV.FindLast(delegate(_Datatable.ServantLV obj) {
						return Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Card_Rarity == obj.Rarity;
					});

					if(findServantLV != null) {
						// 조건에 맞는 서번트 LV이 있다면 그 중 캐릭터 진화가 필요한 카드의 수를 격납
						targetFusion = findServantLV.ReqCard;
					} else {
						// 없으면 현재 가지고 있는 진화 횟수를 격납 -> 최대 진화 상태를 나타냄
						targetFusion = LSHandler.Inst.servants[cardID].iFusion;
					}

				} else {
					// 서번트일 때는 무조건 1번의 진화만 가능함
					targetFusion = 1;
				}

				FusionLabel.text = LSUIHandler.Inst.StringBuilderAppendFormat("{0} / {1}", LSHandler.Inst.servants[cardID].iFusion, targetFusion);




				LVLabel.text = LSHandler.Inst.servants[cardID].iLV.ToString();
				rareImage.SetTk2dImage(LSUIHandler.Inst.StringBuilderAppendFormat("rare_{0}", Datatable.Inst.dtServant[LSHandler.Inst.servants[cardID].idServant].Card_Rarity));
			}

		}
    }
}
