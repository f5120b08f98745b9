/*
 * Plays background music, sound effects and voice lines through a fixed pool of AudioSource
 * components, looking up clips by enum or by resource path. Awake keeps one instance, adds one BGM
 * source, ten effect sources and three voice sources, and fills the enum-to-path tables. Every
 * clip, whatever its category, is loaded with Resources.Load and kept in the one path-keyed cache
 * until ReleaseEffect clears it. A voice played in voice mode lowers the BGM and effect volume to
 * 30 percent. Update polls the voice sources that registered a callback and restores full volume
 * once no voice source is playing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Needs a settings object reachable through LSUIHandler.Inst before Awake runs, because building
/// the audio sources reads its gameSettingData.
/// </summary>
public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; later instances destroy their own GameObject and leave
	/// this unchanged.
	/// </summary>
	private static SoundManager _inst;
	public static SoundManager Inst
	{
		get
		{
			return _inst;
		}
	}

	/// <summary>
	/// Size of the effect pool; an eleventh simultaneous effect is dropped rather than queued.
	/// </summary>
	private static int EffectAudioSourceMaxCount = 10;
	/// <summary>
	/// Size of the voice pool; at most this many voice clips play at once.
	/// </summary>
	private static int VoiceAudioSourceMaxCount = 3;
	/// <summary>
	/// Multiplier applied to BGM and effect volume while a voice-mode voice plays, e.g. a BGM
	/// volume of 0.8 becomes 0.8 * 0.3 = 0.24.
	/// </summary>
	private static float VoiceModeRatio = 0.3f;
	/// <summary>
	/// Multiplier outside voice mode, leaving the user volume unchanged.
	/// </summary>
	private static float NormalModeRatio = 1.0f;

	/// <summary>
	/// All AudioSource components are added at runtime to these three serialized objects, so each
	/// must be assigned in the scene.
	/// </summary>
	[SerializeField] private GameObject _bgmGameObject;
	[SerializeField] private GameObject _effectGameObject;
	[SerializeField] private GameObject _voiceGameObject;

	/// <summary>
	/// Single source for music; PlayBGM replaces its clip rather than layering tracks.
	/// </summary>
	private AudioSource _bgmAudioSource;
	private List<AudioSource> _effectAudioSourceList = new List<AudioSource>();
	private List<AudioSource> _voiceAudioSourceList = new List<AudioSource>();

	/// <summary>
	/// Current track, INIT when none; PlayBGM compares against it to skip a repeat request.
	/// </summary>
	private SoundBGM _bgmType;
	/// <summary>
	/// Unscaled user volumes; the value actually set on a source is this times the matching ratio
	/// field.
	/// </summary>
	private float _bgmVolume;
	private float _effectVolume;
	private float _voiceVolume;

	private Dictionary<SoundBGM, string> _bgmNameDictionary = new Dictionary<SoundBGM, string>();
	private Dictionary<SoundEffect, string> _effectNameDictionary = new Dictionary<SoundEffect, string>();
	private Dictionary<SoundVoice, string> _voiceNameDictionary = new Dictionary<SoundVoice, string>();
	/// <summary>
	/// Shared by BGM, effect and voice loads despite its name, keyed by resource path; a path that
	/// failed to load is stored as null and is not retried until ReleaseEffect.
	/// </summary>
	private Dictionary<string, AudioClip> _effectCache = new Dictionary<string, AudioClip>();
	private float _bgmVolumeRatio = NormalModeRatio;
	private float _effectVolumeRatio = NormalModeRatio;
	/// <summary>
	/// Maps a voice source playing in voice mode to the callback Update runs once that source
	/// stops.
	/// </summary>
	private Dictionary<AudioSource, System.Action> _finishVoiceChecker = new Dictionary<AudioSource, System.Action>();

	private void Awake()
	{
		// Turns off Unity's OnGUI layout pass for this behaviour.
		useGUILayout = false;

		// Unity's bool conversion on Inst is false when unset or destroyed, so only a live earlier
		// instance makes this object remove itself.
		if (Inst)
		{
			Destroy(gameObject);
			return;
		}

		_inst = this;
		// Sources must exist before any play or volume call, since those methods use them without
		// null checks.
		MakeAudioSourceObject();
		MakeSoundNameDictionary();
	}

	private void Update()
	{
		// Early exit keeps the per-frame cost at nothing while no voice-mode voice is pending.
		if (_finishVoiceChecker.Count <= 0)
			return;
		
		// Keys are copied to a list because entries are removed inside the loop, which a live
		// dictionary enumeration would not allow.
		var keyList = _finishVoiceChecker.Keys.ToList();
		for (int i = 0; i < keyList.Count; i++)
		{
			if (keyList[i].isPlaying)
				continue;
			
			// The callback runs before removal; ResetVoicePlayMode may still leave the ducked
			// volume in place if another voice source is playing, and that source's own entry
			// handles the reset later.
			_finishVoiceChecker[keyList[i]]();
			_finishVoiceChecker.Remove(keyList[i]);
		}
	}

	/// <summary>
	/// Drops every cached clip reference, including BGM and voice clips, so the next play call
	/// loads again from Resources.
	/// </summary>
	public void ReleaseEffect()
	{
		_effectCache.Clear();
	}

	/// <summary>
	/// Preloads clips so the first play does not pay the load cost; an enum with no mapped path
	/// throws from the dictionary indexer, unlike PlayEffect, which checks first.
	/// </summary>
	public void ReadyEffect(params SoundEffect[] soundEffects)
	{
		for (int i = 0; i < soundEffects.Length; i++)
		{
			ReadyAudioClip(_effectNameDictionary[soundEffects[i]]);
		}
	}

	/// <summary>
	/// Path-based preload; null or empty entries are skipped instead of being cached.
	/// </summary>
	public void ReadyEffect(params string[] soundEffects)
	{
		for (int i = 0; i < soundEffects.Length; i++)
		{
			if (!string.IsNullOrEmpty(soundEffects[i]))
			{
				ReadyAudioClip(soundEffects[i]);
			}
		}
	}

	#region open method
	/// <summary>
	/// A request for the track already recorded does nothing, so after PauseBGM the same type does
	/// not resume; a stopped or different track is restarted from the beginning.
	/// </summary>
	public void PlayBGM(SoundBGM bgmType, bool isLoop = true)
	{
		if(_bgmType!=bgmType)
		{
			// Stops the old track first, which resets the type to INIT, before recording the new
			// one.
			StopBGM();
			_bgmType = bgmType;

			// An unmapped type stays recorded with nothing playing, so repeated calls with it
			// return at the comparison above.
			if (!_bgmNameDictionary.ContainsKey(_bgmType))
				return;

			var audioClip = MakeAudioClip(_bgmNameDictionary[_bgmType]);
			PlayBGMClip(audioClip, isLoop);
		}
	}

	public void PauseBGM()
	{
		// Keeps the clip and position; PlayBGM with the same type will not restart it.
		_bgmAudioSource.Pause();
	}

	public void StopBGM()
	{
		// Resetting to INIT lets the next PlayBGM of any type, including the previous one, pass
		// the comparison.
		_bgmType = SoundBGM.INIT;
		_bgmAudioSource.Stop();
		// Clearing the clip drops the source's reference before assets are unloaded.
		_bgmAudioSource.clip = null;

		// Note : 로드 사운드 전부 릴리즈
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Unmapped enums are ignored; isMultiPlaySound false stops every other effect before this one
	/// starts.
	/// </summary>
	public void PlayEffect(SoundEffect soundEffect, bool isLoop=false, bool isMultiPlaySound = true)
	{
		if (!_effectNameDictionary.ContainsKey(soundEffect))
			return;

		var audioClip = MakeAudioClip(_effectNameDictionary[soundEffect]);
		PlayEffectClip(audioClip, isLoop, isMultiPlaySound);
	}
	/// <summary>
	/// Takes a resource path directly, relative to a Resources folder and without extension, as
	/// Resources.Load expects.
	/// </summary>
	public void PlayEffect(string soundEffect, bool isLoop = false, bool isMultiPlaySound = true)
	{
		if (!string.IsNullOrEmpty(soundEffect))
		{
			var audioClip = MakeAudioClip(soundEffect);
			PlayEffectClip(audioClip, isLoop, isMultiPlaySound);
		}
	}

	/// <summary>
	/// Matches by the last path segment, e.g. "sound/se/UI_Bar_Fail" is compared with a clip named
	/// "UI_Bar_Fail", and stops every playing effect source holding it.
	/// </summary>
	public void StopEffect(string soundName)
	{
		for (int i = 0; i < _effectAudioSourceList.Count; i++)
		{
			if (_effectAudioSourceList[i].clip && _effectAudioSourceList[i].clip.name == System.IO.Path.GetFileName(soundName) && _effectAudioSourceList[i].isPlaying)
			{
				_effectAudioSourceList[i].Stop();
				_effectAudioSourceList[i].clip = null;
			}
		}
	}

	/// <summary>
	/// Stops and clears all ten effect sources whether or not they are playing.
	/// </summary>
	public void StopAllEffect()
	{
		for (int i = 0; i < _effectAudioSourceList.Count; i++)
		{
			_effectAudioSourceList[i].Stop();
			_effectAudioSourceList[i].clip = null;
		}
	}

	/// <summary>
	/// isUseVoiceMode lowers BGM and effect volume until no voice source is playing.
	/// </summary>
	public void PlayVoice(SoundVoice soundVoice,bool isUseVoiceMode)
	{
		if (!_voiceNameDictionary.ContainsKey(soundVoice))
			return;

		var audioClip = MakeAudioClip(_voiceNameDictionary[soundVoice]);
		PlayVoiceClip(audioClip, isUseVoiceMode);
	}

	/// <summary>
	/// Plays a clip supplied by the caller without going through the path cache.
	/// </summary>
	public void PlayVoice(AudioClip voiceClip, bool isUseVoiceMode)
	{
		PlayVoiceClip(voiceClip, isUseVoiceMode);
	}

	/// <summary>
	/// Compares clip references, so a clip loaded separately from the same asset path may not
	/// match.
	/// </summary>
	public void StopVoice(AudioClip audioClip)
	{
		for (int i = 0; i < _voiceAudioSourceList.Count; i++)
		{
			if (_voiceAudioSourceList[i].clip == audioClip && _voiceAudioSourceList[i].isPlaying)
			{
				_voiceAudioSourceList[i].Stop();
				_voiceAudioSourceList[i].clip = null;
			}
		}
	}

	/// <summary>
	/// Only playing sources are cleared; idle ones keep their last clip.
	/// </summary>
	public void StopAllVoice()
	{
		for (int i = 0; i < _voiceAudioSourceList.Count; i++)
		{
			if(_voiceAudioSourceList[i].isPlaying)
			{
				_voiceAudioSourceList[i].Stop();
				_voiceAudioSourceList[i].clip = null;
			}
		}
	}

	/// <summary>
	/// Covers effects and BGM; voice sources and the voice-mode ratio are left as they are.
	/// </summary>
	public void StopAllSound()
	{
		StopAllEffect();
		StopBGM();
	}
	#endregion

	#region open method
	public void AdjustBGMVolume(float volume)
	{
		_bgmVolume = volume;
		// Applied to the BGM source at once, playing or not, e.g. 0.5 * 0.3 = 0.15 while ducked.
		_bgmAudioSource.volume = _bgmVolume * _bgmVolumeRatio;
	}

	public void AdjustEffectVolume(float volume)
	{
		_effectVolume = volume;

		// Only playing sources are updated; idle sources receive the current volume when
		// PlayEffectClip starts them.
		for (int i = 0; i < _effectAudioSourceList.Count; i++)
		{
			if (_effectAudioSourceList[i].isPlaying)
			{
				_effectAudioSourceList[i].volume = _effectVolume * _effectVolumeRatio;
			}
		}
	}

	/// <summary>
	/// Rescales each playing voice by its share of the old volume, so a source's proportion to the
	/// user volume is kept.
	/// </summary>
	public void AdjustVoiceVolume(float volume)
	{
		float bakVolume = _voiceVolume;
		_voiceVolume = volume;

		for (int i = 0; i < _voiceAudioSourceList.Count; i++)
		{
			if (_voiceAudioSourceList[i].isPlaying)
			{
				// Example: old volume 0.5, source at 0.5, new volume 0.8 gives ratio 1 and the
				// source goes to 0.8; an old volume of 0 cannot be divided, so the source takes
				// the new volume as is.
				float ratio = bakVolume > 0f ? _voiceAudioSourceList[i].volume / bakVolume : 1f;
				_voiceAudioSourceList[i].volume = _voiceVolume * ratio;
			}
		}
	}
	#endregion

	#region private method
	/// <summary>
	/// Order has no dependency between the three; each only adds components and reads its saved
	/// volume.
	/// </summary>
	private void MakeAudioSourceObject()
	{
		MakeBGMAudioSource();
		MakeEffectAudioSource();
		MakeVoiceAudioSource();
	}

	private void MakeBGMAudioSource()
	{
		// Added at runtime, so the source starts with Unity's default settings until PlayBGMClip
		// sets loop and volume.
		_bgmAudioSource = _bgmGameObject.AddComponent<AudioSource>();

		_bgmVolume = LSUIHandler.Inst.gameSettingData.bgmVolume;
	}

	private void MakeEffectAudioSource()
	{
		// All ten sources sit on one GameObject, so they share its position and any 3D settings.
		for (int i = 0; i < EffectAudioSourceMaxCount; i++)
		{
			var newAudioSource = _effectGameObject.AddComponent<AudioSource>();

			// The saved effect volume is read each pass; the sources themselves get it only when
			// an effect is played.
			_effectVolume = LSUIHandler.Inst.gameSettingData.seVolume;

			_effectAudioSourceList.Add(newAudioSource);
		}
	}
	
	private void MakeVoiceAudioSource()
	{
		for (int i = 0; i < VoiceAudioSourceMaxCount; i++)
		{
			// Same pattern as the effect pool, with three sources on the voice object.
			var newAudioSource = _voiceGameObject.AddComponent<AudioSource>();

			_voiceVolume = LSUIHandler.Inst.gameSettingData.voiceVolume;

			_voiceAudioSourceList.Add(newAudioSource);
		}
	}

	/// <summary>
	/// Does not overwrite an existing entry, so a clip cached as null is not reloaded here either.
	/// </summary>
	private void ReadyAudioClip(string soundName)
	{
		if (_effectCache.ContainsKey(soundName))
			return;
		
		_effectCache[soundName] = Resources.Load(soundName) as AudioClip;
	}

	/// <summary>
	/// Loads on a miss and returns the cached clip, which is null when no AudioClip exists at that
	/// path; every play method checks for that.
	/// </summary>
	private AudioClip MakeAudioClip(string soundName)
	{
		if (!_effectCache.ContainsKey(soundName))
		{
			_effectCache[soundName] = Resources.Load(soundName) as AudioClip;
		}

		return _effectCache[soundName];
	}

	/// <summary>
	/// Returns the first idle source in list order, or null when all are playing.
	/// </summary>
	private AudioSource GetPlayableEffectAudioSource()
	{
		for (int i = 0; i < _effectAudioSourceList.Count; i++)
		{
			if (!_effectAudioSourceList[i].isPlaying)
			{
				return _effectAudioSourceList[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Null here means all three voice sources are busy and the voice is dropped.
	/// </summary>
	private AudioSource GetPlayableVoiceAudioSource()
	{
		for (int i = 0; i < _voiceAudioSourceList.Count; i++)
		{
			if (!_voiceAudioSourceList[i].isPlaying)
			{
				return _voiceAudioSourceList[i];
			}
		}

		return null;
	}

	private void SetVoicePlayMode()
	{
		// Exact float comparison works because both ratios are only ever assigned from these same
		// constants.
		if(_bgmVolumeRatio == VoiceModeRatio && _effectVolumeRatio == VoiceModeRatio)
		{
			return;
		}

		// Reapplies the stored user volumes so the BGM source and playing effect sources take the
		// new ratio at once.
		_bgmVolumeRatio = _effectVolumeRatio = VoiceModeRatio;
		AdjustBGMVolume(_bgmVolume);
		AdjustEffectVolume(_effectVolume);
	}

	private void ResetVoicePlayMode()
	{
		// Already at normal volume, so there is nothing to restore.
		if (_bgmVolumeRatio == NormalModeRatio && _effectVolumeRatio == NormalModeRatio)
		{
			return;
		}

		// Any voice still playing keeps the ducked volume, including one played without voice
		// mode.
		for (int i = 0; i < _voiceAudioSourceList.Count; i++)
		{
			if(_voiceAudioSourceList[i].isPlaying)
			{
				return;
			}
		}

		// Restores full ratio and reapplies it, e.g. a BGM volume of 0.8 returns from 0.24 to 0.8.
		_bgmVolumeRatio = _effectVolumeRatio = NormalModeRatio;
		AdjustBGMVolume(_bgmVolume);
		AdjustEffectVolume(_effectVolume);
	}

	private void PlayBGMClip(AudioClip audioClip, bool isLoop)
	{
		// With BGM disabled the type is reset to INIT so a later PlayBGM of the same type is tried
		// again instead of being skipped.
		if(!LSUIHandler.Inst.gameSettingData.enablePlayBgm)
		{
			_bgmType = SoundBGM.INIT;
			return;
		}

		// A missing clip leaves the type recorded while nothing plays.
		if (!audioClip)
			return;

		_bgmAudioSource.clip = audioClip;
		_bgmAudioSource.loop = isLoop;
		// Volume is set on every play, so ducking started before this call still applies to the
		// new track.
		_bgmAudioSource.volume = _bgmVolume * _bgmVolumeRatio;
		_bgmAudioSource.Play();
	}

	private void PlayEffectClip(AudioClip audioClip, bool isLoop, bool isMultiPlaySound)
	{
		// Disabled effects are dropped silently; no source is taken.
		if (!LSUIHandler.Inst.gameSettingData.enablePlaySe)
			return;

		if (!audioClip)
			return;

		var audioSource = GetPlayableEffectAudioSource();

		// When the pool is full the effect is dropped, and with isMultiPlaySound false nothing is
		// stopped either, since that check comes after a free source is found.
		if (audioSource)
		{
			if (!isMultiPlaySound)
			{
				// The chosen source was idle, so clearing all sources here does not affect the one
				// about to play.
				StopAllEffect();
			}

			audioSource.clip = audioClip;
			audioSource.loop = isLoop;
			// Effects pick up the current ratio, so an effect started during a voice plays at 30
			// percent of the user volume.
			audioSource.volume = _effectVolume * _effectVolumeRatio;
			audioSource.Play();
		}
	}

	/// <summary>
	/// Voice sources are never scaled by the ratio; only BGM and effects are lowered around them.
	/// </summary>
	private void PlayVoiceClip(AudioClip audioClip, bool isUseVoiceMode)
	{
		if (!LSUIHandler.Inst.gameSettingData.enablePlayVoice)
			return;

		if (!audioClip)
			return;

		var audioSource = GetPlayableVoiceAudioSource();
		if (audioSource)
		{
			audioSource.clip = audioClip;
			// Only set here and in AdjustVoiceVolume, so a voice source's volume normally equals
			// the user voice volume.
			audioSource.volume = _voiceVolume;
			audioSource.Play();

			// Without voice mode no callback is registered, so this voice alone never triggers a
			// volume reset.
			if (isUseVoiceMode)
			{
				// Volume is lowered after Play starts, and the callback is keyed by source, so a
				// reused source overwrites its earlier entry.
				SetVoicePlayMode();
				_finishVoiceChecker[audioSource] = ResetVoicePlayMode;
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Dictionary.Add throws on a repeated key, so each enum value may be mapped only once; several
	/// values may share one path, which then shares one cached clip.
	/// </summary>
	private void MakeSoundNameDictionary()
	{
		// Note : Effect
		_effectNameDictionary.Add(SoundEffect.SCENE_BACK, "sound/se/UI_Button02_Back");
		// Effect paths are resource paths under sound/se without extension.
		_effectNameDictionary.Add(SoundEffect.SCENE_NEXT, "sound/se/UI_Button01_Go");
		_effectNameDictionary.Add(SoundEffect.BATTLE_START2, "sound/se/UI_Battle01_Start2");
        _effectNameDictionary.Add(SoundEffect.BATTLE_INTRO_CUT_OFF, "sound/se/SE_Summon_Enemy_01_Intro");
        _effectNameDictionary.Add(SoundEffect.BATTLE_INTRO_EMBLEM, "sound/se/SE_Summon_Enemy_02_MetalBox");
        _effectNameDictionary.Add(SoundEffect.BATTLE_INTRO_ENEMY_TYPE_BOSS, "sound/se/SE_Summon_Enemy_03_Boss");
        _effectNameDictionary.Add(SoundEffect.BATTLE_INTRO_ENEMY_TYPE_EXCEPTIONAL, "sound/se/SE_Summon_Enemy_03_Exceptional");
        _effectNameDictionary.Add(SoundEffect.BATTLE_INTRO_ENEMY_TYPE_INTRUDER, "sound/se/SE_Summon_Enemy_03_Intruder");
        _effectNameDictionary.Add(SoundEffect.BATTLE_INTRO_ENEMY_TYPE_IRREGULAR, "sound/se/SE_Summon_Enemy_03_Irregular");
        _effectNameDictionary.Add(SoundEffect.BATTLE_INTRO_ENEMY_OUT, "sound/se/SE_Summon_Enemy_04_Outro");
		// BATTLE_APPEAR_FACE reuses the same clip path as BATTLE_START2.
		_effectNameDictionary.Add(SoundEffect.BATTLE_APPEAR_SERVANTS, "sound/se/SE_Summon_Alliance");
		_effectNameDictionary.Add(SoundEffect.BATTLE_APPEAR_FACE, "sound/se/UI_Battle01_Start2");
		_effectNameDictionary.Add(SoundEffect.BATTLE_USER_ATTACK_BUFF, "sound/se/UI_Battle03_Attack01");
		_effectNameDictionary.Add(SoundEffect.BATTLE_HIT, "sound/se/UI_Battle04_Hit01");
		_effectNameDictionary.Add(SoundEffect.BATTLE_SKILL, "sound/se/SE_Skill_Attack_Up");
		_effectNameDictionary.Add(SoundEffect.BATTLE_SKILL_HEAL, "sound/se/SE_Skill_Heal");
		_effectNameDictionary.Add(SoundEffect.BATTLE_SKILL_REDUCE_DAMAGE, "sound/se/SE_Skill_Damage_Down");
		_effectNameDictionary.Add(SoundEffect.BATTLE_USER_DIE, "sound/se/SE_Dead_Alliance");
		_effectNameDictionary.Add(SoundEffect.BATTLE_ENEMY_DIE, "sound/se/SE_Dead_Enemy");
		_effectNameDictionary.Add(SoundEffect.BATTLE_WIN, "sound/se/SE_Result_Win");
		_effectNameDictionary.Add(SoundEffect.BATTLE_LOSE, "sound/se/SE_Result_Lose");
		_effectNameDictionary.Add(SoundEffect.LESSON_ENCOUNT_NORMAL, "sound/se/UI_Lesson_Encount_01_Normal");
		_effectNameDictionary.Add(SoundEffect.LESSON_ENCOUNT_BOSS, "sound/se/UI_Lesson_Encount_02_Boss");
		_effectNameDictionary.Add(SoundEffect.LESSON_EXP, "sound/se/UI_Lesson_GetExp");
		_effectNameDictionary.Add(SoundEffect.LESSON_GREAT, "sound/se/UI_Lesson_Great");
		_effectNameDictionary.Add(SoundEffect.LESSON_MAGIC_CIRCLE, "sound/se/UI_Lesson_MagicCircle");
		_effectNameDictionary.Add(SoundEffect.LEVEL_UP, "sound/se/UI_LevelUp");
		_effectNameDictionary.Add(SoundEffect.FANFARE_EXPLORING_REPORT, "sound/se/UI_Fanfare_ExploringReport");
		_effectNameDictionary.Add(SoundEffect.FANFARE_LOSE_REWARD, "sound/se/UI_Fanfare_LoseReward");
		_effectNameDictionary.Add(SoundEffect.FANFARE_WIN_REWARD, "sound/se/UI_Fanfare_WinReward");
		_effectNameDictionary.Add(SoundEffect.CARD_GET_NORMAL, "sound/se/UI_Card_Get_Normal");
		_effectNameDictionary.Add(SoundEffect.CARD_GET_RARE, "sound/se/UI_Card_Get_Rare");
		_effectNameDictionary.Add(SoundEffect.CARD_AROUSAL, "sound/se/UI_Card_Awakening");
		_effectNameDictionary.Add(SoundEffect.CARD_FUSION, "sound/se/UI_Card_Fusion");
		_effectNameDictionary.Add(SoundEffect.CARD_GATCHA_1, "sound/se/UI_Card_Gatcha_01");
		_effectNameDictionary.Add(SoundEffect.CARD_GATCHA_2, "sound/se/UI_Card_Gatcha_02");
		_effectNameDictionary.Add(SoundEffect.CARD_GATCHA_3, "sound/se/UI_Card_Gatcha_03");
		_effectNameDictionary.Add(SoundEffect.FOND_FOREST_RESET, "sound/se/UI_MiniGame_Reset");
		_effectNameDictionary.Add(SoundEffect.FOND_FOREST_SHOT, "sound/se/UI_FOND_FOREST_Shot");
		_effectNameDictionary.Add(SoundEffect.FOND_FOREST_BAR_SUCCESS, "sound/se/UI_Bar_Correct");
		_effectNameDictionary.Add(SoundEffect.FOND_FOREST_BAR_FAIL, "sound/se/UI_Bar_Fail");
		_effectNameDictionary.Add(SoundEffect.FOND_FOREST_HEART, "sound/se/UI_MiniGame_Heart");
		_effectNameDictionary.Add(SoundEffect.FOND_FOREST_HEART_SUCCESS, "sound/se/UI_MiniGame_Card_Get");
		_effectNameDictionary.Add(SoundEffect.FOND_FOREST_HEART_FAIL, "sound/se/UI_MiniGame_Card_Fail");
		_effectNameDictionary.Add(SoundEffect.FOND_FOREST_BOMB_NORMAL, "sound/se/UI_Bomb_Normal");
		_effectNameDictionary.Add(SoundEffect.FOND_FOREST_BOMB_WATER, "sound/se/UI_Bomb_Water");

		// Note : BGM
		_bgmNameDictionary.Add(SoundBGM.MAIN, "sound/bgm/BRAVATIA_BGM_MAIN THEME");
		// Tracks are played with loop set by PlayBGM's isLoop, which defaults to true.
		_bgmNameDictionary.Add(SoundBGM.LESSON, "sound/bgm/BRAVATIA_BGM_LESSON_Loop");
		_bgmNameDictionary.Add(SoundBGM.BATTLE_NORMAL, "sound/bgm/BRAVATIA_BGM_BATTLE_Loop");
		_bgmNameDictionary.Add(SoundBGM.BATTLE_BOSS, "sound/bgm/BRAVATIA_BGM_BOSS_Loop");
        // Note : for PVP
        _bgmNameDictionary.Add(SoundBGM.PVP_BATTLE, "_PVPSound/BGM_PVP_Battle_Normal");
        // These two paths sit under a different resource root from the other BGM entries.
        _bgmNameDictionary.Add(SoundBGM.PVP_HOME, "_PVPSound/BGM_PVP_Home");

		// Prologue Voice Name Dictionary
		{
			// Chris
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_01, "sound/voice/tu_Chris_01");
			// Tutorial voice lines for the first speaker, numbered in sequence under sound/voice.
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_02, "sound/voice/tu_Chris_02");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_03, "sound/voice/tu_Chris_03");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_04, "sound/voice/tu_Chris_04");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_05, "sound/voice/tu_Chris_05");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_06, "sound/voice/tu_Chris_06");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_07, "sound/voice/tu_Chris_07");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_08, "sound/voice/tu_Chris_08");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_09, "sound/voice/tu_Chris_09");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_10, "sound/voice/tu_Chris_10");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_11, "sound/voice/tu_Chris_11");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_12, "sound/voice/tu_Chris_12");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_13, "sound/voice/tu_Chris_13");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_14, "sound/voice/tu_Chris_14");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_15, "sound/voice/tu_Chris_15");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_16, "sound/voice/tu_Chris_16");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_17, "sound/voice/tu_Chris_17");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_18, "sound/voice/tu_Chris_18");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_19, "sound/voice/tu_Chris_19");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_20, "sound/voice/tu_Chris_20");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_CHRIS_21, "sound/voice/tu_Chris_21");

			// Khara
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_01, "sound/voice/tu_Khara_01");
			// Tutorial voice lines for the second speaker, in the same layout.
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_02, "sound/voice/tu_Khara_02");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_03, "sound/voice/tu_Khara_03");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_04, "sound/voice/tu_Khara_04");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_05, "sound/voice/tu_Khara_05");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_06, "sound/voice/tu_Khara_06");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_07, "sound/voice/tu_Khara_07");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_08, "sound/voice/tu_Khara_08");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_09, "sound/voice/tu_Khara_09");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_10, "sound/voice/tu_Khara_10");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_11, "sound/voice/tu_Khara_11");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_12, "sound/voice/tu_Khara_12");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_13, "sound/voice/tu_Khara_13");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_14, "sound/voice/tu_Khara_14");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_15, "sound/voice/tu_Khara_15");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_16, "sound/voice/tu_Khara_16");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_17, "sound/voice/tu_Khara_17");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_18, "sound/voice/tu_Khara_18");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_19, "sound/voice/tu_Khara_19");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_20, "sound/voice/tu_Khara_20");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_21, "sound/voice/tu_Khara_21");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_22, "sound/voice/tu_Khara_22");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_23, "sound/voice/tu_Khara_23");
			_voiceNameDictionary.Add(SoundVoice.TUTORIAL_KHARA_24, "sound/voice/tu_Khara_24");
		}

		// Note : Add New Effect
		_effectNameDictionary.Add(SoundEffect.N_CARD_GACHA, "sound/se/UI_N_Card_Gacha");
		// Further effects added after the voice table; order does not matter since lookups are by
		// key.
		_effectNameDictionary.Add(SoundEffect.N_CARD_3STAR, "sound/se/UI_N_Card_3Star");
		_effectNameDictionary.Add(SoundEffect.N_CARD_4STAR, "sound/se/UI_N_Card_4Star");
		_effectNameDictionary.Add(SoundEffect.N_CARD_5STAR, "sound/se/UI_N_Card_5Star");
		_effectNameDictionary.Add(SoundEffect.N_TICKETPICE_GET, "sound/se/UI_N_TicketPice_Get");
		_effectNameDictionary.Add(SoundEffect.N_TICKET_GET, "sound/se/UI_N_Ticket_Get");
		_effectNameDictionary.Add(SoundEffect.N_CHANGE_SERVANT, "sound/se/UI_N_Change");
		_effectNameDictionary.Add(SoundEffect.N_ATELIER_ITEM_MAKE, "sound/se/UI_N_ItemMake");
		_effectNameDictionary.Add(SoundEffect.N_SKILL_UP, "sound/se/UI_N_SkillUp");
		_effectNameDictionary.Add(SoundEffect.N_CLUB_MAEK, "sound/se/UI_N_Club_Make");
		_effectNameDictionary.Add(SoundEffect.N_MISSION_COMPLETE, "sound/se/UI_N_CollectMission_Complete");
		_effectNameDictionary.Add(SoundEffect.N_ALTAR_CHARGE_100, "sound/se/UI_N_Altar_100%");
		_effectNameDictionary.Add(SoundEffect.N_ALTAR_CHARGE_200, "sound/se/UI_N_Altar_200%");
		_effectNameDictionary.Add(SoundEffect.N_ALTAR_CHARGE_300, "sound/se/UI_N_Altar_300%");
		_effectNameDictionary.Add(SoundEffect.N_ALTAR_CHARGE, "sound/se/UI_N_Altar_Charge");
		_effectNameDictionary.Add(SoundEffect.N_ALTAR_GREAT, "sound/se/UI_N_Altar_Great");
		_effectNameDictionary.Add(SoundEffect.N_LESSON_LEVELUP, "sound/se/UI_N_Lesson_LevelUp");
		_effectNameDictionary.Add(SoundEffect.N_LESSON_GREAT, "sound/se/UI_N_Lesson_Great");
		_effectNameDictionary.Add(SoundEffect.N_LESSON_GOLDGET, "sound/se/UI_N_Lesson_GoldGet");
		_effectNameDictionary.Add(SoundEffect.N_LESSON_MPGET, "sound/se/UI_N_Lesson_MpGet");
		_effectNameDictionary.Add(SoundEffect.N_LESSON_EXPGET, "sound/se/UI_N_Lesson_ExpGet");
		_effectNameDictionary.Add(SoundEffect.N_LESSON_COMPLETE, "sound/se/UI_N_Lesson_Complete");
		_effectNameDictionary.Add(SoundEffect.N_LESSON_MAGICSQUARE, "sound/se/UI_N_Lesson_MagicSquare");
		_effectNameDictionary.Add(SoundEffect.N_EXPLORE_COMPLETE, "sound/se/UI_N_Explore_Complete");
		_effectNameDictionary.Add(SoundEffect.N_SERVANT_MAKEUP, "sound/se/UI_N_MakeUp");
		_effectNameDictionary.Add(SoundEffect.N_SERVANT_FUSION, "sound/se/UI_N_Fusion");
		_effectNameDictionary.Add(SoundEffect.N_CARD_REWARD, "sound/se/UI_N_Card_Reward");
		_effectNameDictionary.Add(SoundEffect.N_SUMMON_RAIDBOSS, "sound/se/UI_N_Summon_Raid");
		_effectNameDictionary.Add(SoundEffect.N_ROULETTE_SELECT, "sound/se/UI_N_Roulette_Select");
		_effectNameDictionary.Add(SoundEffect.N_ROULETTE_TICK02, "sound/se/UI_N_Roulette_Tick02");
		_effectNameDictionary.Add(SoundEffect.ACTIVE_BUFF, "sound/se/m_active_buff");
		_effectNameDictionary.Add(SoundEffect.APPLY_MATE, "sound/se/m_apply_mate");
		_effectNameDictionary.Add(SoundEffect.CREATE_QUEST, "sound/se/m_create_quest");
		_effectNameDictionary.Add(SoundEffect.GET_COOKIE, "sound/se/m_get_cookie");
		_effectNameDictionary.Add(SoundEffect.MATESLICE_OPEN, "sound/se/m_mateslice_close");
		_effectNameDictionary.Add(SoundEffect.MATESLICE_CLOSE, "sound/se/m_mateslice_open");
		_effectNameDictionary.Add(SoundEffect.CLEAR_QUEST, "sound/se/m_clear_quest");
		_effectNameDictionary.Add(SoundEffect.MATE_CALL, "sound/se/z_mate_call");
	}
}
