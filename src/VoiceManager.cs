/*
 * Picks servant voice rows from datatables and plays them through SoundManager once
 * ResourceManager has loaded the clip. The UID and single-ID calls funnel into the array overload.
 * That overload keeps only servants with a voice of the requested type, picks one at random, then
 * picks a random voice of that type. PlayRandomVoice instead chooses among a servant's existing
 * non-touch voices. Servant methods return the chosen row, or null when nothing qualifies. A row
 * returned by the ID paths can still stay silent if its voice file is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VoiceManager
{
    #region # Declaration

    // 생성자에서는 Singleton 호출 시 문제가 발생할 수 있으니 선언과 동시에 초기화하는 방법 사용
    private static VoiceManager _inst = new VoiceManager();
    /// <summary>
    /// Shared scratch list, cleared at the start of each PlayVoiceByID call, so its contents are
    /// meaningful only during that call.
    /// </summary>
    private static List<int> tmpServantPool = new List<int>();

    private static _Datatable.ServantVoice EmptyServantVoice = null;
    #endregion

    #region # Property
    public static VoiceManager Inst { get { return _inst; } }
    #endregion

    #region ◎ Public Method

    public void StopAllVoice()
    {
        // Returns silently when no SoundManager instance exists, instead of throwing.
        if (SoundManager.Inst == null)
            return;

        SoundManager.Inst.StopAllVoice();
    }

    public _Datatable.ServantVoice PlayVoiceByUID(long uidServant, VoiceType voiceType)
    {
        // An unknown UID yields null rather than a lookup exception.
        if (LSHandler.Inst.servants.ContainsKey(uidServant) == false)
            return EmptyServantVoice;

        return Inst.PlayVoiceByID(LSHandler.Inst.servants[uidServant].idServant, voiceType);
    }

    public _Datatable.ServantVoice PlayVoiceByID(int idServant, VoiceType voiceType)
    {
        return PlayVoiceByID(new int[] { idServant }, voiceType);
    }

    public _Datatable.ServantVoice PlayVoiceByID(int[] idServants, VoiceType voiceType)
    {
        tmpServantPool.Clear();

        for (int i = 0; i < idServants.Length; i++)
        {
            if (DatatableManager.GetIsServantVoiceByID(idServants[i], voiceType))
                tmpServantPool.Add(idServants[i]);
        }

        if (tmpServantPool.Count <= 0)
            return EmptyServantVoice;

        // The int overload of Random.Range excludes its maximum, so a pool of 3 gives an index of
        // 0, 1 or 2.
        _Datatable.ServantVoice servantVoice = DatatableManager.GetRandomServantVoiceByType(tmpServantPool[UnityEngine.Random.Range(0, tmpServantPool.Count)], voiceType);
        if (servantVoice == null)
            return EmptyServantVoice;

        PlayVoice(servantVoice);
        return servantVoice;
    }

    public _Datatable.ServantVoice PlayRandomVoice(int idServant)
    {
        _Datatable.ServantVoice[] servantVoices = DatatableManager.GetAllServantVoice(idServant);
        List<_Datatable.ServantVoice> playableVoices = new List<_Datatable.ServantVoice>();
        for (int i = 0; i < servantVoices.Length; i++)
        {
            // 터치 관련 보이스가 걸릴 경우 혼동을 방지하기 위해 예외처리
            if (servantVoices[i].SituationType == (int)VoiceType.TOUCH||
                servantVoices[i].SituationType == (int)VoiceType.TOUCH_STORY)
                continue;

            string servantVoicePath = DatatableManager.GetServantVoicePath(servantVoices[i]);
            // Voices without a file are excluded before the random pick, so the pick only lands on
            // voices whose file exists.
            if (!ResourceManager.Inst.IsExistVoice(servantVoicePath))
                continue;

            playableVoices.Add(servantVoices[i]);
        }

        if (playableVoices.Count <= 0)
            return EmptyServantVoice;

        _Datatable.ServantVoice servantVoice = playableVoices[UnityEngine.Random.Range(0, playableVoices.Count)];
        if (servantVoice == null)
            return EmptyServantVoice;

        PlayVoice(servantVoice);
        return servantVoice;
    }

    public void PlayStoryVoice(SoundVoice soundVoice)
    {
        StopAllVoice();
        SoundManager.Inst.PlayVoice(soundVoice, false);
    }


    public void PlayStoryVoice(int idStoryText, params string[] voiceName)
    {
        string voicePath = DatatableManager.GetStoryVoicePath(idStoryText);
        if (!ResourceManager.Inst.IsExistVoice(voicePath))
            return;

        StopAllVoice();

        // StopAllVoice runs once before this loop, so clips for later names do not stop earlier
        // ones; each one plays as its own load completes.
        for (int i = 0; i < voiceName.Length; i++)
        {
            if (string.IsNullOrEmpty(voiceName[i]))
                continue;

            ResourceManager.Inst.LoadVoice(voicePath, voiceName[i], (AudioClip audioClip) =>
            {
                // The load callback can run later, so SoundManager is checked again at that point.
                if (SoundManager.Inst == null)
                    return;

                SoundManager.Inst.PlayVoice(audioClip, false);
            });
        }
    }

    #endregion

    #region ◎ Custom Methods
    private void PlayVoice(_Datatable.ServantVoice servantVoice)
    {
        if (servantVoice == null)
            return;

        string voicePath = DatatableManager.GetServantVoicePath(servantVoice);
        if (!ResourceManager.Inst.IsExistVoice(voicePath))
            return;

        // Current voices stop before loading begins, so the old voice ends even while the new clip
        // is still loading.
        StopAllVoice();
        ResourceManager.Inst.LoadVoice(voicePath, servantVoice.SoundName, (AudioClip audioClip) =>
        {
            if (SoundManager.Inst == null)
                return;

            SoundManager.Inst.PlayVoice(audioClip, false);
        });
    }
    #endregion
}
