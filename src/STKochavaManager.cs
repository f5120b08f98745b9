/*
 * Sends Kochava analytics events for level ups, purchases and progress steps through a single
 * scene instance. One-time steps are tracked as a bit set of bytes, one bit per step value, saved
 * in PlayerPrefs as a Base64 string. FireStepAtOnce checks that set, records the bit, then fires.
 */
#region Using Directives

using UnityEngine;

#endregion

public class STKochavaManager : MonoBehaviour
{
    private const string StepDataKey = "KochavaStepData";
    private const string LevelEventName = "Level Achieved";
    private const string PurchaseEventName = "Purchase";

    [SerializeField]
    private Kochava _kochava;

    #region fields
    static STKochavaManager _inst = null;
    public static STKochavaManager inst { get { return _inst; } }
    #endregion

    void Awake()
    {
        // A second instance destroys its own GameObject and keeps the first as inst.
        if (_inst != null)
        {
            Destroy(gameObject);
            return;
        }

        _inst = this;

        _kochava.kochavaAppId = ALSetting.inst.data.kochavaAppID;
    }

    public void FireLevelUpEvent(int level)
    {
        Kochava.FireEvent(LevelEventName, level.ToString());
    }

    public void FirePurchaseEvent(float price)
    {
        Kochava.FireEvent(PurchaseEventName, price.ToString());
    }

    public void FireStep(SSEventChecker.Step step)
    {
        Kochava.FireEvent(step.ToString(), LSHandler.Inst.user.sUidUser);
    }

    public void FireStepAtOnce(SSEventChecker.Step step)
    {
        if (IsCheckedStepData(step) == true)
            return;

        // If saving fails silently, the event still fires and may fire again on a later call.
        SaveStepData((int)step);

        Kochava.FireEvent(step.ToString(), LSHandler.Inst.user.sUidUser);
    }



    public bool IsCheckedStepData(SSEventChecker.Step step)
    {
        try
        {
            int stepValue = (int)step;
            // Step 10 maps to byte 1 and mask 1 << 2 = 4.
            int stepDataIndex = stepValue / 8;
            int stepDataCheckValue = (1 << (stepValue % 8));

            byte[] bytes = LoadStepData();

            if (stepDataIndex < bytes.Length)
            {
                if ((bytes[stepDataIndex] & stepDataCheckValue) != 0)
                    return true;
            }
        }
        catch (System.Exception) { }

        // Missing bytes, unset bits and any load or decode error all read as not yet fired.
        return false;
    }


    private void SaveStepData(int step)
    {
        try
        {
            int stepDataIndex = step / 8;
            int stepDataCheckValue = (1 << (step % 8));

            byte[] bytes = LoadStepData();

            if (bytes.Length <= stepDataIndex)
            {
                // Resize pads with zero bytes, so the new bit is the only one set among the added
                // bytes.
                System.Array.Resize(ref bytes, stepDataIndex + 1);
            }

            bytes[stepDataIndex] = (byte)(bytes[stepDataIndex] | stepDataCheckValue);
            
            PlayerPrefs.SetString(StepDataKey, EncodeStepData(bytes));
        }
        catch (System.Exception) { }
    }

    private byte[] LoadStepData()
    {
        // With no saved key the set is empty, so every step reads as unchecked.
        if (PlayerPrefs.HasKey(StepDataKey) == false)
            return new byte[0];

        string stepDataPref = PlayerPrefs.GetString(StepDataKey, string.Empty);
        
        return DecodeStepData(stepDataPref);
    }

    private string EncodeStepData(byte[] data)
    {
        return System.Convert.ToBase64String(data);
    }

    private byte[] DecodeStepData(string data)
    {
        return System.Convert.FromBase64String(data);
    }
}
