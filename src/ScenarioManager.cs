/*
 * Plays a run of story lines one at a time. Play gathers every story text id from the given id up
 * to 999 above it, sorted, into a queue, and PlayNext takes the head. For each line it applies
 * images and text, parses the line's actions, plays voice and starts its animation. Actions are
 * kept in _actionDatas only until the next line. Taps, animator events and the InitCard flow read
 * them there, and the card player's hide callback resumes the queue.
 */
using System;
using System.Collections.Generic;
using STExtensions;
using UnityEngine;

public class ScenarioManager : MonoBehaviour
{
    /// <summary>
    /// Width of the id window. For a start id of 1000, keys 1000 through 1999 are queued.
    /// </summary>
    private const int MAX_STORY_COUNT = 999;
    /// <summary>
    /// Joins multiple voice names in one Voice field, and is prepended to right-side servant image
    /// names.
    /// </summary>
    private const char TextSeparator = ';';

    private const string Action_SetName              = "SetName";
    private const string Action_ServantLeftChange    = "ServantLeftChange";
    private const string Action_ServantRightChange   = "ServantRightChange";
    private const string Action_InitCard             = "InitCard";
    private const string Action_GoScene              = "GoScene";
    private const string Action_EtcSideServant       = "EtcSideServant";
    private const string Action_ShowSkipButton       = "ShowSkipButton";
    private const string Action_HideSkipButton       = "HideSkipButton";

    private const string Event_Change                = "Change";

    private const string Animator_ServantLeft        = "ServantLeft";
    private const string Animator_ServantRight       = "ServantRight";

    public enum TextType
    {
        Title,
        Narration,
        LeftTextBox,
        RightTextBox,
        PlayerTextBox,
        ButtonTextBox,
        NonSpeakerTextBox,
        /// <summary>
        /// SetStoryText casts the table's integer straight to this enum, so 0 to 6 follow
        /// declaration order here.
        /// </summary>
        Openning = 100
    };

    [SerializeField]
    private ScenarioAnimationPlayer   _animationPlayer;

    [SerializeField]
    private ScenarioDataSetter        _dataSetter;

    [SerializeField]
    private UIImageView               _rewardCardImageView;

    [SerializeField]
    private UIButton _voiceButton;

    [SerializeField]
    private UIButton _skipButton;

    private int _idStoryText;
    private _Datatable.StoryText _currentStoryText;
    private ServantCardGetPlayer _servantCardGetPlayer;

    private List<int> _storyTextList = new List<int>();
    /// <summary>
    /// Maps an action name to its parameters for the current line only. The servant-change keys
    /// equal animator name plus event name, for example "ServantLeft" + "Change" =
    /// "ServantLeftChange", which is how the animation handlers find them.
    /// </summary>
    private Dictionary<string, List<string>> _actionDatas = new Dictionary<string, List<string>>();

    private Vector3 xVoicePosition = new Vector3(65f, 417f, -5f);
    private Vector3 xSkipButtonPosition = new Vector3(467f, 405f, -5f);

    /// <summary>
    /// A selected voice button means muted, and TouchMuteButton flips it.
    /// </summary>
    bool isMuteVoice
    {
        get { return _voiceButton.isSelected; }
    }

    /// <summary>
    /// Splits on commas and parentheses, takes the first token as the action name and drops the
    /// trailing empty token after ')'. For example "A(x,y)" gives tokens A, x, y and an empty
    /// string, so title is "A" and the result is [x, y]. Text with no parentheses yields one token,
    /// so the array size is negative and the call throws, logs and returns null with title still
    /// null.
    /// </summary>
    public static string[] GetParameter(string data, out string title)
    {
        title = null;

        try
        {
            string[] tokens = data.Split(new char[] { ',', '(', ')' });
            string[] results = new string[tokens.Length - 2];

            title = tokens[0];
            Array.Copy(tokens, 1, results, 0, results.Length);

            return results;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        return null;
    }

    void Start()
    {
        // Routes every animator event into OnAnimationEvent.
        _animationPlayer.SetAnimationEventDelegate(OnAnimationEvent);
    }

    public void Play(int idStoryText)
    {
        // Stored first because RefreshVoiceState and MakeStoryTextData both read it.
        _idStoryText = idStoryText;

        RefreshVoiceState();

        MakeStoryTextData();
        PlayNext();
    }

    public void RefreshVoiceState()
    {
        string storyVoiceFileUri = DatatableManager.GetStoryVoicePath(_idStoryText);
        // The voice button is shown only when a voice resource exists for this story id.
        _voiceButton.gameObject.SetActive(ResourceManager.Inst.IsExistVoice(storyVoiceFileUri));
    }

    public void BackScene()
    {
        // From the list or map screens the story goes back one scene. Otherwise the saved MapSpots
        // data is removed and it goes back three.
        if(SceneManager.Inst.beforeSceneName == "StoryList" ||
           SceneManager.Inst.beforeSceneName == "SubStoryList" ||
		   SceneManager.Inst.beforeSceneName == "MapSpots")
        {
            SceneManager.Inst.BackSceneAsync(1, true);
        }
        else
        {
            LSUIHandler.Inst.dicSceneData.Remove("MapSpots");
			SceneManager.Inst.BackSceneAsync(3, true);
        }
    }

    /// <summary>
    /// Returns false when the queue is empty, which TapNextView treats as the end of the story.
    /// Because the queue is sorted, lines play in ascending id order.
    /// </summary>
    private bool PlayNext()
    {
        int storyTextCount = _storyTextList.Count;
        if(storyTextCount <= 0)
        {
            return false;
        }

        int idStoryText = _storyTextList[0];
        _storyTextList.RemoveAt(0);

        _currentStoryText = Datatable.Inst.dtStoryText[idStoryText];
        SetStoryText(_currentStoryText);
        PlayVoice(_currentStoryText);
        PlayStoryText(_currentStoryText);

        return true;
    }

    private void SetStoryText(_Datatable.StoryText storyText)
    {
        // Empty Servant, Background or Condition fields skip their setter, while text is always
        // set.
        _dataSetter.Init();

        if(!storyText.Servant.IsEmpty())
        {
            _dataSetter.SetServantImage(storyText.Servant);
        }

        if(!storyText.Background.IsEmpty())
        {
            _dataSetter.SetBackgroundImage(storyText.Background);
        }

        if(!storyText.Condition.IsEmpty())
        {
            _dataSetter.SetConditionImage(storyText.Condition);
        }
            
        _dataSetter.SetText((TextType)storyText.TextType, storyText.Text);

        // Actions run after the line's images and text are applied, so SetName and servant changes
        // act on top of them.
        ActionData(storyText.ID);

    }

    private void PlayVoice(_Datatable.StoryText storyText)
    {
        // The previous line's voice is stopped even when muted or when this line has none.
        VoiceManager.Inst.StopAllVoice();

        if (isMuteVoice)
            return;

        if(storyText.Voice.IsEmpty())
        {
            return;
        }

        // Lower ids store one numeric SoundVoice value, and int.Parse throws on anything else.
        // Higher ids store separator-joined names played under the story id, so "a;b" plays
        // ["a","b"].
        if(storyText.ID < 10000000)
        {
            VoiceManager.Inst.PlayStoryVoice((SoundVoice)int.Parse(storyText.Voice));
        }
        else
        {
            VoiceManager.Inst.PlayStoryVoice(_idStoryText, storyText.Voice.Split(TextSeparator));
        }
    }

    private void PlayStoryText(_Datatable.StoryText storyText)
    {
        _animationPlayer.Play(storyText.Animation);
    }

    private void MakeStoryTextData()
    {
        _storyTextList.Clear();
        // Dictionary order is not relied on, because the list is sorted afterwards.
        foreach (KeyValuePair<int, _Datatable.StoryText> kvPair in Datatable.Inst.dtStoryText)
        {
            if(kvPair.Key < _idStoryText)
            {
                continue;
            }

            // With start 5000 any key above 5999 is skipped.
            if(_idStoryText + MAX_STORY_COUNT < kvPair.Key)
            {
                continue;
            }

            _storyTextList.Add(kvPair.Key);
        }
        _storyTextList.Sort();
    }

    private void ActionData(int idStory)
    {
        // Cleared per line, so GoScene, InitCard and servant-change data never carry over to the
        // next line.
        _actionDatas.Clear();

        string[] actionDataArray = DatatableManager.GetStoryActionDatas(idStory);
        if (actionDataArray.Length <= 0)
            return;

        string required;
        string[] result;
        for (int i = 0; i < actionDataArray.Length; i++)
        {
            if (actionDataArray[i].IsEmpty())
                continue;

            // Actions without arguments still need "()" to parse, for example "ShowSkipButton()".
            result = GetParameter(actionDataArray[i], out required);

            if (required.IsEmpty())
                continue;

            switch (required)
            {
                case Action_SetName:
                    _dataSetter.SetName(result[0]);
                    break;
                case Action_ShowSkipButton:
                    _skipButton.gameObject.SetActive(true);
                    break;
                case Action_HideSkipButton:
                    _skipButton.gameObject.SetActive(false);
                    break;
                case Action_EtcSideServant:
                    _dataSetter.SetEtcSideServant(result);
                    break;
                case Action_ServantLeftChange:
                case Action_ServantRightChange:
                    // Clears the speaker name and stores the image names, which the matching
                    // Change animation events then consume one per event.
                    _dataSetter.SetName(string.Empty);
                    _actionDatas[required] = new List<string>();
                    _actionDatas[required].AddRange(result);
                    break;
                // Other actions such as GoScene and InitCard are kept for TapNextView and
                // TouchTextButton. A repeated action name in one line replaces the earlier list.
                default:
                    _actionDatas[required] = new List<string>();
                    _actionDatas[required].AddRange(result);
                    break;
            }
        }
    }

    private void MakeServantCardGetPlayer()
    {
        // Created once and reused for later cards.
        if(_servantCardGetPlayer != null)
        {
            return;
        }

        _servantCardGetPlayer = ServantCardGetPlayer.Make(transform);

        // Only z is changed, to -1100, and x and y are kept.
        _servantCardGetPlayer.transform.localPosition = new Vector3(_servantCardGetPlayer.transform.localPosition.x, _servantCardGetPlayer.transform.localPosition.y, -1100);

        // Hiding the card resumes the story with the next queued line.
        _servantCardGetPlayer.SetHideDelegate(() => {
            PlayNext();
        });

        _servantCardGetPlayer.gameObject.SetActive(false);
    }


    private void PlayRewardCard()
    {
        // Stays -1 if no owned servant matches the initial servant, and when several match the
        // last one found wins.
        long searchUid = -1;
        foreach (KeyValuePair<long, LSHandler.Servant> pair in LSHandler.Inst.servants)
        {
            if (pair.Value.idServant == GameSetting.Inst.InitialServant_0)
            {
                searchUid = pair.Value.uidServant;
            }
        }

        string rewardCardName = DatatableManager.GetServantImageNameByUID(searchUid, ServantImageType.Card);
        // The texture is assigned whenever loading completes, and the card player starts without
        // waiting for it.
        ResourceManager.Inst.LoadTexture(rewardCardName,
            (Texture texture) =>
            {
                _rewardCardImageView.image = texture;
            });

        MakeServantCardGetPlayer();
        _servantCardGetPlayer.Play(searchUid);

    }

    private void OnAnimationEvent(string animatorName, string eventName)
    {
        switch(animatorName)
        {
            case Animator_ServantLeft:
                OnServantLeftAnimationEvent(eventName);
                break;
            case Animator_ServantRight:
                OnServantRightAnimationEvent(eventName);
                break;
            default:
                Debug.LogError("Wrong Animator Name(" + animatorName + ")");
                break;
        }
    }

    private void OnServantLeftAnimationEvent(string eventName)
    {
        string key = Animator_ServantLeft + eventName;
        switch(eventName)
        {
            case Event_Change:
                // Takes the first queued image name and removes it, so a second Change event uses
                // the next name. The indexer throws if the current line had no ServantLeftChange
                // action.
                _dataSetter.SetServantImage(_actionDatas[key][0]);
                _dataSetter.SetDefaultName();
                _actionDatas[key].RemoveAt(0);
                break;
            default:
                Debug.LogError("Wrong Event Name(" + eventName + ")");
                break;
        }
    }

    private void OnServantRightAnimationEvent(string eventName)
    {
        string key = Animator_ServantRight + eventName;
        switch(eventName)
        {
            case Event_Change:
                // The separator is prepended to the image name, so "B" becomes ";B".
                _dataSetter.SetServantImage(LSUIHandler.Inst.StringBuilderAppendFormat("{0}{1}", TextSeparator, _actionDatas[key][0]));
                _dataSetter.SetDefaultName();
                _actionDatas[key].RemoveAt(0);
                break;
            default:
                Debug.LogError("Wrong Event Name(" + eventName + ")");
                break;
        }
    }

    private void TapNextView(UITapGestureRecognizer tapGestureRecognizer)
    {
        // A GoScene action on the current line takes priority over advancing. Otherwise the next
        // line plays, and when none remain the story returns to the previous screen.
        if(_actionDatas.ContainsKey(Action_GoScene) == true && _actionDatas[Action_GoScene].Count > 0)
        {
            SceneManager.Inst.LoadSceneAsync(_actionDatas[Action_GoScene][0]);

            TutorialManager.CheckAndStart();
        }
        else if(PlayNext() == false)
        {
            BackScene();
        }
    }

    private void TouchMuteButton(UIButton button)
    {
        button.isSelected = !button.isSelected;

        // Muting stops the current voice at once, but unmuting does not replay it.
        if (isMuteVoice)
            VoiceManager.Inst.StopAllVoice();
    }

    private void TouchSkipButton(UIButton button)
    {
        BackScene();
    }

    private void TouchTextButton(UIButton button)
    {
        // Only lines carrying an InitCard action respond to this button.
        if(_actionDatas.ContainsKey(Action_InitCard) == true)
        {
            SceneManager.Inst.ShowLoadingView(0.3f);

            LSHandler.Inst.doInitServant(0, (object initServantResult) =>
            {
                SceneManager.Inst.HideLoadingView();
                // A non-null result is shown as an alert message. Null leads to the reward card,
                // whose hide callback continues the story.
                if(initServantResult != null)
                {
                    SSAlertView.ShowConfirmAlertView((string)initServantResult);
                }
                else
                {
                    PlayRewardCard();
                }
            });
        }
    }
}
