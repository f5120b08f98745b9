using System;
using System.Linq;
using UnityEngine;
using NewTutorial;

/*
 * Runs the tutorials over the scenes. The main tutorial's step is LSHandler.clientData.tutorialStep
 * (sent to the server with clientDataSet); it is over at TUTORIAL_STEP.ENHANCEMENT_COMPLETE. Each
 * sub tutorial, once played, sets the bit 1 << Sub_Type in clientData.tutorialSubValue; sub
 * tutorials begin once the main tutorial is over.
 *
 * A tutorial plays lines of the Tutorial sheet, the current one being LSUIHandler.tutorialTextID.
 * Lines step * 100 + n (n from 1) belong to main step `step`, lines (100 + Sub_Type) * 100 + n to
 * that sub tutorial. A line shows its Script while the scene is its SceneName (any scene when
 * empty) and waits there for the player to get to that scene. A tap on it goes on to the next
 * line; after the last line of a main step the next step is saved, after the last line of a sub
 * tutorial its bit. EnterAction "Wait()" hides the line until the game calls Resume (the game
 * has done what the line asked), "Open(path)" puts that prefab into the scene; ExitAction
 * "GoScene(name)" loads a scene as the line ends.
 */
public class TutorialManager : MonoBehaviour
{
	public enum TutorialStep
	{
		SELECT_SERVANT_CLEAR = 1
	}

	public enum Sub_Type
	{
		Explore,
		Shop,
		Altar,
		AltarHelp,
		Atelier,
		FondForest,
		ServantFusion,
		ServantSell,
		ServantSkillUp,
		ServantSkillUpHelp,
		ServantChangeHelp,
		ElectionHelp,
		MateTutorial,
		RaidBoss,
		StudentCouncilPoint
	}

	private const string PrefabPath = "prefab/TutorialManager";
	private const string SkipCodeKey = "TutorialSkipCode";
	private const int LinesPerStep = 100;
	private const int SubTutorialStepBase = 100;

	private const string Action_Wait = "Wait";
	private const string Action_Open = "Open";
	private const string Action_GoScene = "GoScene";

	private static TutorialManager _inst = null;

	public static TutorialManager Inst
	{
		get { return _inst; }
	}

	/// <summary>A tutorial is running (scenes hold back their own popups and features).</summary>
	public static bool isProgress = false;

	[SerializeField]
	private UIView dialogView;
	[SerializeField]
	private UILabel scriptLabel;
	[SerializeField]
	private UIImageView servantImageView;

	private GameObject _sceneObject = null;
	private bool _isSubTutorial = false;
	private Sub_Type _subType;
	private int _enteredTextID = 0;
	private GameObject _opened = null;

	void Awake()
	{
		_inst = this;
	}

	#region Start

	/// <summary>
	/// After sign-in: an account whose tutorial is over goes Home; a new account is first offered
	/// the invitation code, then plays the prologue story (its lines give the first servant and go
	/// on to a scene); otherwise the main tutorial goes on from its saved step, Home first.
	/// </summary>
	public static void CheckAndStart()
	{
		if (_inst == null)
		{
			TutorialManager manager = Instantiate(Resources.Load<TutorialManager>(PrefabPath));
			DontDestroyOnLoad(manager.gameObject);
		}

		_inst._isSubTutorial = false;
		_inst.HideDialog();
		if (LSHandler.Inst.IsTutorialComplete())
		{
			isProgress = false;
			GoHome();
			return;
		}

		isProgress = true;
		int step = LSHandler.Inst.clientData.tutorialStep;
		// The prologue is due until its partner (the first initial servant) is there.
		if (step == 0 && !LSHandler.Inst.servants.Values.Any(servant => servant.idServant == GameSetting.Inst.InitialServant_0))
		{
			// The start menu first offers the invitation code, until one was given or passed over.
			StartMenuLogic startMenu = SceneManager.Inst.currentScene.sceneLogic as StartMenuLogic;
			if (startMenu != null && PlayerPrefs.GetInt(SkipCodeKey, 0) == 0)
			{
				startMenu.ShowCodePopup();
				return;
			}
			LSUIHandler.Inst.storyTextID = ConstValue.TutorialStoryID;
			SceneManager.Inst.LoadSceneAsync("StoryPlayer");
			return;
		}

		if (StepOf(LSUIHandler.Inst.tutorialTextID) != step || !Datatable.Inst.dtTutorial.ContainsKey(LSUIHandler.Inst.tutorialTextID))
			SetLine(FirstLine(step));
		GoHome();
	}

	/// <summary>
	/// The feed list during the main tutorial: its line for the Feed scene shows.
	/// </summary>
	public static void CheckAndStartFeedScene()
	{
		if (isProgress && _inst != null)
			_inst.ShowTutorial();
	}

	/// <summary>
	/// Records that the invitation code step is over (a code was given or passed over): it is not
	/// offered again.
	/// </summary>
	public static void SetSkipCode()
	{
		PlayerPrefs.SetInt(SkipCodeKey, 1);
		PlayerPrefs.Save();
	}

	private static void GoHome()
	{
		SceneManager.Inst.LoadSceneAsync("Home");
		SceneManager.Inst.SetRootScene();
	}

	#endregion

	#region Scenes

	/// <summary>
	/// Each scene reports its main object as it starts; the line waiting for this scene shows.
	/// </summary>
	public void InitScene(GameObject mainObject)
	{
		_sceneObject = mainObject;
		if (isProgress)
			ShowTutorial();
	}

	public void SetSceneInit()
	{
		if (isProgress)
			ShowTutorial();
	}

	/// <summary>
	/// Shows the current line if the scene is its scene, running its EnterAction the first time.
	/// </summary>
	public void ShowTutorial()
	{
		_Datatable.Tutorial line = CurrentLine();
		if (line == null || (!string.IsNullOrEmpty(line.SceneName) && line.SceneName != ShowingSceneName()))
		{
			HideDialog();
			return;
		}

		string action, argument;
		ParseAction(line.EnterAction, out action, out argument);
		if (_enteredTextID != line.ID)
		{
			_enteredTextID = line.ID;
			// A line shown again (the servant select flips back to it) keeps the object it opened.
			if (action == Action_Open && _sceneObject != null && !_opened)
			{
				_opened = Instantiate(Resources.Load(argument)) as GameObject;
				_opened.transform.parent = _sceneObject.transform;
			}
		}

		if (action == Action_Wait)
		{
			HideDialog();
			return;
		}

		scriptLabel.text = line.Script;
		servantImageView.gameObject.SetActive(false);
		if (Datatable.Inst.dtServantArousal.ContainsKey(line.ServantArousalID))
		{
			servantImageView.gameObject.SetActive(true);
			ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServantArousal[line.ServantArousalID].BattleImage, (Texture texture) =>
			{
				servantImageView.image = texture;
			});
		}
		dialogView.gameObject.SetActive(true);
	}

	/// <summary>
	/// The game has done what the current line waited for: a waiting line ends, any other line
	/// shows again.
	/// </summary>
	public void Resume()
	{
		_Datatable.Tutorial line = CurrentLine();
		string action, argument;
		ParseAction(line != null ? line.EnterAction : null, out action, out argument);

		if (action == Action_Wait)
			NextLine();
		else
			ShowTutorial();
	}

	/// <summary>
	/// Hides the current line while the game plays something; ShowTutorial or Resume brings it back.
	/// </summary>
	public void Restore()
	{
		HideDialog();
	}

	public void SetUserInteractive(bool isUserInteractive)
	{
		dialogView.isUserInteractive = isUserInteractive;
	}

	#endregion

	#region Steps

	/// <summary>
	/// Saves the main tutorial's step; its lines start at its first line. A step with a row in the
	/// TutorialReward sheet asks the server for that reward.
	/// </summary>
	public void SaveStep(int step)
	{
		LSHandler.Inst.clientData.tutorialStep = step;
		LSHandler.Inst.doClientDataSet((object result) => { });

		if (Datatable.Inst.dtTutorialReward.ContainsKey(step))
		{
			LSHandler.Inst.doTutorialReward(step, (object result) =>
			{
				if (result != null)
					SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)result));
			});
		}

		if (LSHandler.Inst.IsTutorialComplete())
		{
			isProgress = false;
			HideDialog();
			return;
		}

		if (!_isSubTutorial && StepOf(LSUIHandler.Inst.tutorialTextID) != step)
			SetLine(FirstLine(step));
	}

	/// <summary>
	/// The step of a sub tutorial to play: its first line, or -1 while the main tutorial runs,
	/// once it has been played, or when it has no lines. The student council one waits for the
	/// first council reward to be there.
	/// </summary>
	public int GetValidTutorialSubStep(Sub_Type subType)
	{
		if (!LSHandler.Inst.IsTutorialComplete() || IsSubTutorialDone(subType))
			return -1;

		if (subType == Sub_Type.StudentCouncilPoint && (LSHandler.Inst.user.IsHaveGuild || LSHandler.Inst.user.isEnableGetGuildRewardBoxCount <= 0))
			return -1;

		return Datatable.Inst.dtTutorial.ContainsKey(FirstLine(subType)) ? 0 : -1;
	}

	public void CheckAndStartSubTutorial(Sub_Type subType)
	{
		if (isProgress)
			return;

		int step = GetValidTutorialSubStep(subType);
		if (step >= 0)
			StartSubTutorial(subType, step);
	}

	/// <summary>
	/// Plays a sub tutorial from its given line (0 the first); help buttons replay one this way.
	/// </summary>
	public void StartSubTutorial(Sub_Type subType, int step = 0)
	{
		int textID = FirstLine(subType) + step;
		if (!LSHandler.Inst.IsTutorialComplete() || !Datatable.Inst.dtTutorial.ContainsKey(textID))
			return;

		isProgress = true;
		_isSubTutorial = true;
		_subType = subType;
		SetLine(textID);
		ShowTutorial();
	}

	/// <summary>
	/// The first student council reward comes at the end of the student council tutorial.
	/// </summary>
	public bool IsAlreadyRecivedStudentCouncilFirstReward()
	{
		return IsSubTutorialDone(Sub_Type.StudentCouncilPoint);
	}

	private bool IsSubTutorialDone(Sub_Type subType)
	{
		return (LSHandler.Inst.clientData.tutorialSubValue & (1 << (int)subType)) != 0;
	}

	private void NextLine()
	{
		_Datatable.Tutorial line = CurrentLine();
		int textID = LSUIHandler.Inst.tutorialTextID;

		if (Datatable.Inst.dtTutorial.ContainsKey(textID + 1) && StepOf(textID + 1) == StepOf(textID))
		{
			SetLine(textID + 1);
			ShowTutorial();
		}
		else
		{
			EndOfLines(StepOf(textID));
		}

		if (line != null)
		{
			string action, argument;
			ParseAction(line.ExitAction, out action, out argument);
			if (action == Action_GoScene)
				SceneManager.Inst.LoadSceneAsync(argument);
		}
	}

	private void EndOfLines(int step)
	{
		HideDialog();

		if (_isSubTutorial)
		{
			_isSubTutorial = false;
			isProgress = false;
			LSHandler.Inst.clientData.tutorialSubValue |= 1 << (int)_subType;
			LSHandler.Inst.doClientDataSet((object result) => { });

			if (_subType == Sub_Type.StudentCouncilPoint)
			{
				LSHandler.Inst.doStudentCouncilFirstReward((object result) =>
				{
					if (result != null)
						SSAlertView.ShowConfirmAlertView(DatatableManager.GetServerErrorText((string)result));
				});
			}
			return;
		}

		// Lines of a step already saved past (shown again by the game) go back to the saved step.
		if (step >= LSHandler.Inst.clientData.tutorialStep)
		{
			SaveStep(step + 1);
		}
		else
		{
			SetLine(FirstLine(LSHandler.Inst.clientData.tutorialStep));
			ShowTutorial();
		}
	}

	private void TapDialogView(UITapGestureRecognizer tapGestureRecognizer)
	{
		NextLine();
	}

	#endregion

	#region Lines

	private static int FirstLine(int step)
	{
		return step * LinesPerStep + 1;
	}

	private static int FirstLine(Sub_Type subType)
	{
		return FirstLine(SubTutorialStepBase + (int)subType);
	}

	private static int StepOf(int textID)
	{
		return textID / LinesPerStep;
	}

	private static void SetLine(int textID)
	{
		LSUIHandler.Inst.tutorialTextID = textID;
	}

	private static _Datatable.Tutorial CurrentLine()
	{
		_Datatable.Tutorial line;
		Datatable.Inst.dtTutorial.TryGetValue(LSUIHandler.Inst.tutorialTextID, out line);
		return line;
	}

	/// <summary>
	/// The scene being shown: while one loads, the one coming.
	/// </summary>
	private static string ShowingSceneName()
	{
		string sceneName = SceneManager.Inst.nextSceneName;
		return string.IsNullOrEmpty(sceneName) ? SceneManager.Inst.currentSceneName : sceneName;
	}

	/// <summary>
	/// Splits "Name(argument)"; an empty text gives empty strings.
	/// </summary>
	private static void ParseAction(string text, out string action, out string argument)
	{
		action = string.Empty;
		argument = string.Empty;
		if (string.IsNullOrEmpty(text))
			return;

		int open = text.IndexOf('(');
		int close = text.LastIndexOf(')');
		action = (open < 0 ? text : text.Substring(0, open)).Trim();
		if (open >= 0 && close > open)
			argument = text.Substring(open + 1, close - open - 1).Trim();
	}

	private void HideDialog()
	{
		dialogView.gameObject.SetActive(false);
	}

	#endregion
}
