/// <summary>
/// Eight voice kinds, Get through TOUCH_STORY, numbered zero to seven in order.
/// </summary>
public enum VoiceType
{
	Get,
	Skill,
	Lose,
	Win,
	Attack,
	Shot,
	TOUCH,
	TOUCH_STORY
}
