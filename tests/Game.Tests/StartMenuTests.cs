// The start menu on a device of its own (an empty data folder, the server stand-in on loopback),
// its terms agreed: an account continued by its UID and passcode, and the invitation code a new
// account is offered. What is typed goes through the keyboard the screen's own tap opens.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartMenuDevice : IDisposable
{
	public readonly GameServer.Server Server;

	public StartMenuDevice()
	{
		Server = GameFixture.StartDevice();
		GameFixture.WaitFor("Provision", 1200);
		User.Press(User.Screen, "TouchContinueButton", User.Field<UIButton>(User.Screen, "continueButton"));
		GameFixture.WaitFor("StartMenu");
	}

	public void Dispose()
	{
		Server.Stop();
		Engine.Reset();
	}

	public static StartMenuLogic Menu { get { return GameFixture.Screen<StartMenuLogic>(); } }

	public static UIView Popup(int index) { return User.Field<UIView[]>(Menu, "popups")[index]; }

	/// <summary>A button of the start menu (StartMenuLogic.StartMenu), once the popup it shows is up.</summary>
	public static void Press(int marker, int popup = -1)
	{
		User.Press(Menu, "TouchMenuButton", User.Button(marker));
		if (popup >= 0) GameFixture.Until(() => Popup(popup).gameObject.activeSelf);
	}

	/// <summary>The text of the alert shown, once its button is pressed.</summary>
	public static string Answer()
	{
		UIAlertView alert = null;
		GameFixture.Until(() => (alert = UnityEngine.Object.FindObjectsOfType<UIAlertView>().LastOrDefault()) != null && !User.Field<bool>(alert, "_isAnimation"));
		string text = alert.titleLabel.text;
		User.Press(alert, "TouchAlertButton", User.Button(0));
		GameFixture.Until(() => UIAlertView.showAlertViewCount == 0);
		return text;
	}
}

public class StartMenuContinueTests : IClassFixture<StartMenuDevice>
{
	[Fact]
	public void AnAccountIsContinuedOnAnotherDeviceByItsUIDAndPasscode()
	{
		// Signed up on another device, where it took its partner and set its passcode in the settings.
		var account = new Peer();
		Assert.Null(account.Send("initServant", 0));
		Assert.Null(account.Send("passwordSet", AL.Util.ToSHA1("secret2026")));

		StartMenuDevice.Press(1 /* Continue */, 8);
		StartMenuDevice.Press(9 /* ContinueFormUID */, 2);
		ChangeUID form = StartMenuDevice.Popup(2).GetComponent<ChangeUID>();
		GameFixture.Type(form, "TappedUIDBackground", account.clientUid.ToString());
		GameFixture.Type(form, "TappedPasscodeBackground", "wrongpass1");
		StartMenuDevice.Press(4 /* ContinueConfirm */);
		Assert.Equal(DatatableManager.GetServerErrorText("AUTH_INVALID"), StartMenuDevice.Answer());
		Assert.Equal("StartMenu", Player.CurrentSceneName());

		GameFixture.Type(form, "TappedPasscodeBackground", "secret2026");
		StartMenuDevice.Press(4 /* ContinueConfirm */);
		GameFixture.WaitFor("Home", 900);
		Assert.Equal(account.uid, LSHandler.Inst.user.uidUser);
		Assert.Equal(account.name, LSHandler.Inst.user.sName);
		Assert.Contains(LSHandler.Inst.servants.Values, s => s.idServant == GameSetting.Inst.InitialServant_0);
	}
}

public class StartMenuCodeTests : IClassFixture<StartMenuDevice>
{
	readonly StartMenuDevice _device;

	public StartMenuCodeTests(StartMenuDevice device) { _device = device; }

	[Fact]
	public void ANewAccountIsOfferedTheCodeAndAKnownOneGivesItsServantCard()
	{
		_device.Server.PublishPresentCode("welcome-2026", 10005000);
		StartMenuDevice.Press(0 /* First */, 1);
		GameFixture.Type(StartMenuDevice.Popup(1).GetComponent<NicknameInputPopup>(), "TappedNickBackground", "Newcomer");
		StartMenuDevice.Press(2 /* NicknameConfirm */);
		GameFixture.Until(() => StartMenuDevice.Popup(6).gameObject.activeSelf, 900);

		CodeInputPopup code = StartMenuDevice.Popup(6).GetComponent<CodeInputPopup>();
		GameFixture.Type(code, "TappedCodeBackground", "no-such-code");
		StartMenuDevice.Press(12 /* CodeConfirm */);
		Assert.Equal(DatatableManager.GetUIText(UIText.STARTMENU_ALERT_INVALIDCODE), StartMenuDevice.Answer());

		GameFixture.Type(code, "TappedCodeBackground", "welcome-2026");
		StartMenuDevice.Press(12 /* CodeConfirm */);
		ServantCardGetPlayer card = null;
		GameFixture.Until(() => (card = StartMenuDevice.Menu.GetComponentInChildren<ServantCardGetPlayer>()) != null);
		Assert.Contains(LSHandler.Inst.servants.Values, s => s.idServant == 10005000);
		// A tap a second goes past the card; then it goes on: the prologue, which gives the first partner.
		GameFixture.Until(() => { card.Skip(); Engine.RunUntil(() => false, 30); return Player.CurrentSceneName() == "StoryPlayer"; }, 30);
	}
}
