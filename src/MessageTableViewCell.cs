/*
 * Renders one inbox row from the handler's message store, keyed by message uid. SetData looks the
 * message up and fills the sender name, thumbnail, first trimmed text, arrival time and read look,
 * and it falls back to SetEmpty when the uid is missing. A sender who is a friend with iTrust 1
 * supplies the name and servant shown. Thumbnail taps pass the stored uid to the callback given by
 * SetTapServantThumbnail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageTableViewCell : UITableViewCell
{
    [SerializeField]
    private UIImageLabel arriveDateImageLabel;

    [SerializeField]
    private UILabel sendUserNameLabel;

    [SerializeField]
    private UILabel messageContentLabel;

    [SerializeField]
    private ServantThumbnail servantThumbnail;

    [SerializeField]
    private GameObject operatorThumnail;

    [SerializeField]
    private UIImageView operatorImage;

    [SerializeField]
    private UIImageView newMessageImage;

    [SerializeField]
    private UIImageView backgroundImage;

    private Action<long> _tapServantThumbnailDelegate;

    private long _uidMessage;

    #region MessageTableViewCell Public Mehtod
    public void SetData(long uidMessage)
    {
        _uidMessage = uidMessage;

        if (!LSHandler.Inst.messages.ContainsKey(_uidMessage))
        {
            SetEmpty();
            return;
        }

        LSHandler.Message message = LSHandler.Inst.messages[_uidMessage];
        // A friend with iTrust 1 supplies the name and the leader's servant; otherwise both come
        // from the message itself.
        LSHandler.Friend messenger = LSHandler.Inst.friends.ContainsKey(message.uidSender) ? LSHandler.Inst.friends[message.uidSender] : null;

        // Sender uid 0 shows the operator image, loaded asynchronously, in place of a servant
        // thumbnail.
        servantThumbnail.gameObject.SetActive(message.uidSender != 0);
        operatorThumnail.gameObject.SetActive(message.uidSender == 0);

        if (messenger != null && messenger.iTrust == 1)
        {
            sendUserNameLabel.text = messenger.sName;
        }
        else
        {
            sendUserNameLabel.text = message.sName;
        }

        if(message.uidSender != 0)
        {
            if (messenger != null && messenger.iTrust == 1)
            {
                servantThumbnail.setData(messenger.leader.idServant, false, false);
            }
            else
            {
                servantThumbnail.setData(message.idServant, false, false);
            }
        }
        else
        {
            ResourceManager.Inst.LoadTexture(GameSetting.Inst.OperatorThumbnail, delegate (Texture texture)
            {
                operatorImage.image = texture;
            });
        }

        List<string> texts = new List<string>();
        messageContentLabel.text = message.sSafeMsg;
        // Keeps only the first text GetTrimTexts returns; when it returns none, the full safe
        // message stays.
        messageContentLabel.GetTrimTexts(ref texts);
        if (texts.Count > 0)
        {
            string message2 = texts[0];
            messageContentLabel.text = message2;
        }
        arriveDateImageLabel.text = SetArriveDate(message.iDate).ToString(GameSetting.Inst.MsgFormatText);

        // True when the uid is in readMessageList, which uses the plain background and hides the
        // new marker; otherwise the new-message background and marker are shown.
        bool isNewMessage = LSHandler.Inst.clientData.readMessageList.Contains(_uidMessage);
        if (isNewMessage)
        {
            backgroundImage.SetTk2dImage("list_message");
            newMessageImage.gameObject.SetActive(false);
        }
        else
        {
            backgroundImage.SetTk2dImage("list_new_message");
            newMessageImage.gameObject.SetActive(true);
        }
    }

    public void SetTapServantThumbnail(Action<long> tapServantThumbnailDelegate)
    {
        _tapServantThumbnailDelegate = tapServantThumbnailDelegate;
    }
    #endregion

    #region MessageTableViewCell Private Mehtod
    private void SetEmpty()
    {
        // Blanks the texts and loads the locked thumbnail into operatorImage.
        ResourceManager.Inst.LoadTexture(GameSetting.Inst.LockedFeedThumbnail, delegate (Texture texture)
        {
            operatorImage.image = texture;
        });
        sendUserNameLabel.text = string.Empty;
        messageContentLabel.text = string.Empty;
        backgroundImage.SetTk2dImage("list_message");
    }

    private DateTime SetArriveDate(long time)
    {
        // Reads time as milliseconds since the Unix epoch and then adds TimeOffsetHour: 3600000
        // gives one hour past the epoch, plus the offset.
        DateTime dateTime = new DateTime(1970, 1, 1);

        dateTime = dateTime.AddMilliseconds(time);

        dateTime = dateTime.AddHours(GameSetting.Inst.TimeOffsetHour);
        return dateTime;
    }

    private void TapServantThumbnail(UITapGestureRecognizer tapGestureRecognizer)
    {
        // Sends the uid stored by the last SetData, so a reused cell reports the message it now
        // shows.
        if (_tapServantThumbnailDelegate != null)
        {
            _tapServantThumbnailDelegate(_uidMessage);
        }
    }
    #endregion
}
