/*
 * Shows a servant thumbnail and the voice actor name that the data tables give for that servant
 * and story text ID.
 */
using UnityEngine;

public class UITableViewServantVoiceEntryPopupCell : UITableViewCell
{
    [SerializeField]
    ServantThumbnail servantThumbnail;
    [SerializeField]
    UILabel servantVoiceEntryName;

    int _idServant;

    public void SetData(int idServant, int storyTextID)
    {
        _idServant = idServant;
        servantThumbnail.setData(_idServant, false);

        servantVoiceEntryName.text = DatatableManager.GetServantStoryVoiceActorByServantIDAndTextID(_idServant, storyTextID);
    }
}
