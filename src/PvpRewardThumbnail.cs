/*
 * Fills one reward thumbnail from a summon-table row, choosing by PackType which of two images to
 * use and how to load it. Servant rows load the servant thumbnail into the AlterSidian image,
 * class rows load an emblem through UIImageEmblemLoader, and item rows load the item sprite. The
 * image that is not used is deactivated, and an unmatched type changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PvpRewardThumbnail : MonoBehaviour
{
	private enum PackType
	{
		AlterSidian = 1,
		Item,
		Class,
	}		
	public Image rewardAlterSidianThumbnailImage;
	public Image rewardThumbnailImage;
	private _Datatable.PvPPackSummon _item;
	
	public void SetData(_Datatable.PvPPackSummon item)
	{
		_item = item;
		switch((PackType)item.PackType)
		{
		case PackType.AlterSidian:
			rewardThumbnailImage.gameObject.SetActive(false);

			SETool.LoadSprite(Datatable.Inst.dtPvPServantInfo[_item.RewardID].ThumbImage, (Sprite sprite) => 
			                  {
				rewardAlterSidianThumbnailImage.sprite = sprite;			
			});	
			break;
		case PackType.Class:
			rewardAlterSidianThumbnailImage.gameObject.SetActive(false);
			// GetOrAddComponent reuses a loader already on the image, so repeated calls do not
			// stack components.
			rewardThumbnailImage.GetOrAddComponent<UIImageEmblemLoader>().LoadTexture(Datatable.Inst.dtPvPServantClass[item.RewardID], UIImageEmblemLoader.SizeDef.Big);
			break;
		case PackType.Item:
			rewardAlterSidianThumbnailImage.gameObject.SetActive(false);
			string s = DatatableManager.GetItemImageName(item.RewardID);
			SETool.LoadSprite(s, (Sprite sprite) => 
			                  {
				rewardThumbnailImage.sprite = sprite;
			});
			break;
		}				
	}
}
