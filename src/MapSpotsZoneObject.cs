/*
 * Sets up one zone icon on the spot map from dtZone and dtSpot: position, name, two-digit number,
 * an exploring marker, a completion percentage and a boss thumbnail. Completion and the boss both
 * come from walking the zone's spots along their NextID chain, starting from the user's current
 * spot. Tapping the icon stops any running exploration timer. Unless the zone lies after the
 * user's current zone, the tap then opens the ListSpots scene for it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapSpotsZoneObject : MonoBehaviour
{
	public class ZoneObjectDataType
	{
		public int zoneID;
	}

	private enum ZoneObjectState
	{
		ZONE_UNKNOWN				= 0,
		ZONE_NORMAL_EXPLORED		= 1,
		ZONE_NORMAL_EXPLORING		= 2,
		ZONE_NORMAL_LOCK			= 3
	}

	[SerializeField]
	private	UIImageLabel		ZoneNumLabel;
	[SerializeField]
	private	GameObject			ExploringImage;
	[SerializeField]
	private	UIImageView			BossServantImage;
	[SerializeField]
	private	UIImageView			BossTextImage;
	[SerializeField]
	private	UIImageLabel		CompletePercentLabel;
	[SerializeField]
	private	UILabel				ZoneNameLabel;

	[SerializeField]
	private tk2dSpriteCollectionData collectionData;

	List<_Datatable.Spot>			spotListInZoneID			= new List<_Datatable.Spot>();

	private	MapSpotsZoneObject.ZoneObjectDataType		zoneData	= new MapSpotsZoneObject.ZoneObjectDataType();
	
	public void setData(MapSpotsZoneObject.ZoneObjectDataType zoneObjectData)
	{
		zoneData	= zoneObjectData;
		
		this.GetComponent<UIView>().marker	= zoneData.zoneID;
		
		if(Datatable.Inst.dtZone.ContainsKey(zoneData.zoneID) == true)
		{
			///spot 정보 읽어오기.
			List<_Datatable.Spot> tempList = new List<_Datatable.Spot>(Datatable.Inst.dtSpot.Values);
			// Spots whose ZoneID matches; the completion and boss searches only look inside this
			// list.
			spotListInZoneID = tempList.FindAll(delegate(_Datatable.Spot tempSpot) { return tempSpot.ZoneID == zoneData.zoneID; });

			setZonePosition(zoneData.zoneID);
			
			ZoneNameLabel.text 			= Datatable.Inst.dtZone[zoneData.zoneID].Name;
			// Only the last two digits are shown, so zone 1203 reads 03.
			ZoneNumLabel.text			= LSUIHandler.Inst.StringBuilderAppendFormat("{0:00}", zoneData.zoneID % 100);
			
			BossTextImage.gameObject.SetActive(false);
			if(Datatable.Inst.dtSpot.ContainsKey(LSHandler.Inst.user.idExploreSpot) == true)
			{
				ZoneNumLabel.gameObject.SetActive(Datatable.Inst.dtSpot[LSHandler.Inst.user.idExploreSpot].ZoneID != zoneData.zoneID);
				ExploringImage.gameObject.SetActive(Datatable.Inst.dtSpot[LSHandler.Inst.user.idExploreSpot].ZoneID == zoneData.zoneID);
			}
			else
			{
				ZoneNumLabel.gameObject.SetActive(true);
				ExploringImage.gameObject.SetActive(false);
			}

			int iCompleteRate		= 0;
			
			// Event zones use 0 as the current spot, so unless a spot has ID 0 the walk below
			// finds nothing and the zone shows 100%.
			int idSpot = (Datatable.Inst.dtZone[zoneData.zoneID].IsEvent == 0) ? LSHandler.Inst.user.idSpot : 0;
			
			_Datatable.Spot exploringSpot = spotListInZoneID.Find(delegate(_Datatable.Spot obj) { return obj.ID == idSpot; });
			
			iCompleteRate = 0;
			// Counts the user's spot and those after it in this zone, stopping when the chain
			// leaves the zone and never exceeding the spot count. With 10 spots and the user on
			// the seventh, 4 are counted, leaving 6 complete: 60%.
			for(int i = 0; i < spotListInZoneID.Count; i++)
			{
				if(exploringSpot == null)
				{
					break;
				}
				
				iCompleteRate++;
				exploringSpot = spotListInZoneID.Find(delegate(_Datatable.Spot obj) { return obj.ID == exploringSpot.NextID; });
			}
			
			iCompleteRate = spotListInZoneID.Count - iCompleteRate;
			CompletePercentLabel.text	=  LSUIHandler.Inst.StringBuilderAppendFormat("{0}%", iCompleteRate * 100 / spotListInZoneID.Count);
			
			bool isExistBoss = false;
			for(int i = 0; i < spotListInZoneID.Count; i++)
			{
				if(spotListInZoneID[i].Boss != "0")
				{
					isExistBoss = true;
				}
			}

			// A fully complete zone with no boss spot shows the complete-boss sprite instead of a
			// boss.
			if(iCompleteRate == spotListInZoneID.Count && isExistBoss == false)
			{
				SetNoBossImage();
				BossServantImage.gameObject.SetActive(true);
			}
			else
			{
				setBossImage(zoneData.zoneID);
			}
		}
	}
	
	/// <summary>
	/// Zones before the zone of the user's current spot are explored, that zone is exploring, and
	/// later ones are locked; event or unknown zones are ZONE_UNKNOWN.
	/// </summary>
	private	MapSpotsZoneObject.ZoneObjectState	getZoneState(int zoneObjID)
	{
		if(Datatable.Inst.dtZone.ContainsKey(zoneObjID) == true)
		{
			if(Datatable.Inst.dtZone[zoneObjID].IsEvent == 0)
			{
				if(zoneObjID < Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].ZoneID)
				{
					return MapSpotsZoneObject.ZoneObjectState.ZONE_NORMAL_EXPLORED;
				}
				else if(zoneObjID == Datatable.Inst.dtSpot[LSHandler.Inst.user.idSpot].ZoneID)
				{
					return MapSpotsZoneObject.ZoneObjectState.ZONE_NORMAL_EXPLORING;
				}
				else
				{
					return MapSpotsZoneObject.ZoneObjectState.ZONE_NORMAL_LOCK;
				}
			}
		}
		
		return MapSpotsZoneObject.ZoneObjectState.ZONE_UNKNOWN;
	}
	private	void	SetNoBossImage()
	{
		BossServantImage.SetTk2dImage("thumb_completeboss", collectionData);
	}
	
	private	void	setZonePosition(int zoneObjID)
	{
		if(Datatable.Inst.dtZone.ContainsKey(zoneObjID) == true)
		{
			Vector3	tempPosition	= Vector3.zero;
			tempPosition.x	= Datatable.Inst.dtZone[zoneObjID].IconPos_X;
			tempPosition.y	= Datatable.Inst.dtZone[zoneObjID].IconPos_Y;
			tempPosition.z	= -20f;
			
			transform.localPosition	= tempPosition;
		}
	}
	
	private	void	setBossImage(int zoneObjID, bool completImageFlag = false)
	{
		if(Datatable.Inst.dtZone.ContainsKey(zoneObjID) == false)
		{
			return;
		}
		
		int				idSpot			= (Datatable.Inst.dtZone[zoneObjID].IsEvent == 0) ? LSHandler.Inst.user.idSpot : 0;
		
		// 보스 스팟으로 출력하기.		
		_Datatable.Spot	bossSpot		= spotListInZoneID.Find(delegate(_Datatable.Spot obj) { return obj.ID == idSpot; });
		// 만약 현재 캐릭터가 클리어한 스팟을 찾을 수 없다면...
		if(bossSpot == null)
		{
			// When the user's spot is not in this zone, follows NextID from StartSpotID once per
			// spot, so with A→B→C it ends on C.
			int tempSpotID = Datatable.Inst.dtZone[zoneObjID].StartSpotID;
			
			for(int i = 0; i < spotListInZoneID.Count; i++)
			{
				bossSpot = spotListInZoneID.FindLast(delegate(_Datatable.Spot obj) { return obj.ID == tempSpotID; });
				tempSpotID = bossSpot.NextID;
			}
		}
		else
		{
			// Otherwise, steps back through predecessors (the spot whose NextID points here) until
			// one has a boss or the chain ends; the current spot itself is not checked.
			for(int i = 0; i < spotListInZoneID.Count; i++)
			{
				if(bossSpot == null)
				{
					break;
				}
				
				bossSpot = spotListInZoneID.FindLast(delegate(_Datatable.Spot obj) { return obj.NextID == bossSpot.ID; });
				if(bossSpot != null && bossSpot.Boss != "0")
				{
					break;
				}
			}
		}
		
		// Only a boss with both an enemy entry and a servant entry gets a thumbnail; otherwise the
		// image is hidden unless completImageFlag keeps it shown.
		if(bossSpot != null && Datatable.Inst.dtEnemy.ContainsKey(bossSpot.Boss) == true &&
		   Datatable.Inst.dtServant.ContainsKey(Datatable.Inst.dtEnemy[bossSpot.Boss].ServantID) == true)
		{
			BossServantImage.gameObject.SetActive(true);
			BossTextImage.gameObject.SetActive(true);
			
			ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[Datatable.Inst.dtEnemy[bossSpot.Boss].ServantID].ThumbImage, delegate (Texture obj)
			{
				BossServantImage.image = obj;
			});
		}
		else if(completImageFlag)
		{
			BossServantImage.gameObject.SetActive(completImageFlag);
		}
		else
		{
			BossServantImage.gameObject.SetActive(false);
		}
	}
	
	/// EVENT HANDLER
	private	void	TouchZoneObject(UITapGestureRecognizer tapGestureRecognizer)
	{
		if(Datatable.Inst.dtZone.ContainsKey(zoneData.zoneID) == false)
		{
			return;
		}

		/// 탐색중이면 타이머 멈추기.
		GameObject tempGameObject = GameObject.Find("03_ExploringState");
		if(tempGameObject != null)
		{
			MapSpotsExploringState tempMapExploringState = tempGameObject.GetComponent<MapSpotsExploringState>();
			if(tempMapExploringState != null)
			{
				tempMapExploringState.stopTimer();
			}
		}
		
		MapSpotsZoneObject.ZoneObjectState	zoneState	= getZoneState(zoneData.zoneID);
		if(zoneState == MapSpotsZoneObject.ZoneObjectState.ZONE_NORMAL_LOCK)
		{
			return;
		}
		
		// Removing first lets the zone ID replace any earlier ListSpots entry.
		LSUIHandler.Inst.dicSceneData.Remove("ListSpots");
		LSUIHandler.Inst.dicSceneData.Add("ListSpots", (long)zoneData.zoneID);
		
		SceneManager.Inst.LoadSceneAsync("ListSpots");
	}
}
