/*
 * Drives three LWF animations for the home screen: idle, in and out. Init records whether the
 * current time of day is inside the configured night window, then loads all three. Each Play
 * method stops the other two before activating and starting its own. The data callback renames
 * textures in loaded LWF data to day or night images, using the flag Init stored.
 */
using LWF;
using UnityEngine;

public class HomeLwfLoader : MonoBehaviour
{
    static string NightStarAlphaImageName = "nightstar_alpha";

    [SerializeField]
    private SimpleLwfObject _idleLwf;
    [SerializeField]
    private SimpleLwfObject _inLwf;
    [SerializeField]
    private SimpleLwfObject _outLwf;

    private bool _isNight;

    public void Init()
    {
        // Evaluated once per Init; the texture callback reads this stored value rather than the
        // clock.
        _isNight = CheckNight();
        _idleLwf.LoadLWF();
        _inLwf.LoadLWF();
        _outLwf.LoadLWF();
    }

    public void PlayIdleLwf()
    {
        _inLwf.Stop(true);
        _outLwf.Stop(true);
        _idleLwf.gameObject.SetActive(true);

        _idleLwf.Play(0);
        _idleLwf.Stop(false);
    }

    public void DirectDrawIdleLwf()
    {
		_idleLwf.Play(0);
        _idleLwf.UpdateLWF(0, int.MinValue, int.MinValue, false, false);
    }

    public void PlayInLwf()
    {
        _idleLwf.Stop(true);
        _outLwf.Stop(true);
        _inLwf.gameObject.SetActive(true);
        _inLwf.Play(0);
    }

    public void PlayOutLwf()
    {
        _idleLwf.Stop(true);
        _inLwf.Stop(true);
        _outLwf.gameObject.SetActive(true);
        _outLwf.Play(0);
    }

    bool CheckNight()
    {
        long day = Defines.OneDayMillis;
        // Milliseconds elapsed within the current day; the next line scales them to seconds.
        long today = (long)(AL.Util.Millis % day);
        today = (long)(today * 0.001f);

        // OR instead of AND lets the night window wrap past midnight. With start 72000 and end
        // 21600, a today of 3600 is night and a today of 43200 is day.
        return GameSetting.Inst.HomeNightStartSec < today || today < GameSetting.Inst.HomeNightEndSec;
    }

    /// <summary>
    /// Renames textures by placeholder name. bg becomes the home background and sky becomes the day
    /// or night sky. nightstar becomes the alpha image only outside night. Other names stay as they
    /// are.
    /// </summary>
    void LWFDataCallback(LWF.Data data)
    {
        foreach (Format.Texture objTexture in data.textures)
        {
            if (objTexture.filename == "bg")
            {
                objTexture.filename = DatatableManager.GetUIImage(UIImageEnum.HOME_BACKGROUND);
            }
            else if (objTexture.filename == "nightstar")
            {
                if (!_isNight)
                {
                    objTexture.filename = NightStarAlphaImageName;
                }
            }
            else if (objTexture.filename == "sky")
            {
                objTexture.filename = DatatableManager.GetUIImage(_isNight ? UIImageEnum.HOME_SKY_NIGHT : UIImageEnum.HOME_SKY_DAY);
            }
        }
    }

    void EndOfLwf(SimpleLwfObject lwf)
    {
        // An idle end is left alone. The in animation gets Stop(false) and the out animation gets
        // Stop(true).
        if (lwf == _idleLwf)
        {
        }
        else if (lwf == _inLwf)
        {
            lwf.Stop(false);
        }
        else if (lwf == _outLwf)
        {
            lwf.Stop(true);
        }
    }
}
