/*
 * Controls the intro scene. On init it hides the loading view, shows the current download state
 * and keeps it updated through Global's evtUpdateState event, fills the version label, and starts
 * login, which launches the tutorial check on success. WillHideScene undoes the event subscription
 * and shows the loading view again, so the two calls must stay paired. When the next scene is Home
 * or Notice, the top and bottom bars slide back in after the new scene loads.
 */
using UnityEngine;

public class IntroLogic : LSSceneLogic {

	[SerializeField]
	GameObject introGuideObject;
	[SerializeField]
	private UILabel stateLabel;
	[SerializeField]
	private UILabel versionLabel;
	
	protected override void SceneInit () {
		base.SceneInit ();
		
		SceneManager.Inst.SetLoadViewVisible( false );

		//다운로드 상태 표시
		Global.Inst.evtUpdateState += OnUpdateState;
		stateLabel.text = ResourceMakerLogic.GetStateMessage(Global.Inst.loadState);

		string appVersion = DatatableManager.GetUIText( UIText.GAMESETTING_VERSION );
		// The UI text is used as a format string, and its {0} receives the app version.
		versionLabel.text = string.Format( appVersion, LSUIHandler.GetAppVersionString () );

		//로그인
		LoginManager.Inst.Login(delegate() {
			//로그인 성공시 tutorial 실행
			TutorialManager.CheckAndStart();
                
		});
	}
	
	protected override void HideAnimationBeforeLoadNewScene (System.Action endOfHideAnimation)
	{
		base.HideAnimationBeforeLoadNewScene (endOfHideAnimation);

		// Only the local z of the guide object is reset to 0; x and y are kept.
		introGuideObject.transform.localPosition = new Vector3( introGuideObject.transform.localPosition.x, introGuideObject.transform.localPosition.y, 0 );
	}
	
	protected override void HideAnimationAfterLodeNewScene (System.Action endOfHideAnimation)
	{
		base.HideAnimationAfterLodeNewScene (endOfHideAnimation);

		// The bars come back only for these two destination scenes, each animating over 0.3.
		if( SceneManager.Inst.nextSceneName == "Home" || SceneManager.Inst.nextSceneName == "Notice" ) {
			TopBar.Inst.ShowAnimation( true, 0.3f );
			BottomBar.Inst.ShowAnimation( true, 0.3f );
		}
	}
	
	public override bool WillHideScene ()
	{
		// Removing OnUpdateState here matches the subscription made in SceneInit, so the handler
		// stops writing to this scene's label.
		SceneManager.Inst.SetLoadViewVisible( true );
		
		//다운로드 상태 표시
		Global.Inst.evtUpdateState -= OnUpdateState;

		return base.WillHideScene ();
	}

	//다운로드 상태 표시
	private void OnUpdateState(Global.LoadState state)
	{
		stateLabel.text = ResourceMakerLogic.GetStateMessage(state);
	}
}
