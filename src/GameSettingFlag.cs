/// <summary>
/// Bit flags, each a distinct power of two, so settings combine with OR.
/// </summary>
public enum GameSettingFlag
{
	PlayBGM = 1,
	PlaySE = 2,
	PlayVoice = 4,
	EventPush = 8,
	ChargePush = 16,
	HelpPush = 32,
	GameAlram = 64,
	PushVibrate = 128,
	InGameVibrate = 256
}
