/*
 * Keeps a remaining-time label fresh by asking another object once per second. Each tick sends
 * _methodName to _target with this component as the argument, and the target answers by calling
 * SetLeftTime or HideLeftTimeLabel. Update feeds the frame time to the timer.
 */
using UnityEngine;

public class MenuButtonLeftTime : MonoBehaviour 
{
    [SerializeField]
    private UILabel _leftTimeLabel = null;    
    
    [SerializeField]
    private GameObject _target = null;
    
    [SerializeField]
    private string _methodName = null;
    
    private STUpdateTimer _updateTimer = default;
    

	void Start ()
    { 
         _updateTimer = new STUpdateTimer(delegate ()
         {
            UpdateLeftTimeLabel();
         }, 1.0f);

        // An immediate update keeps the label from staying stale for the first second.
        UpdateLeftTimeLabel();
	}
    
    void Update () 
    {
        _updateTimer.CheckTimeData(Time.deltaTime);
    }

    public void UpdateLeftTimeLabel()
    {
        if (_leftTimeLabel == null)
        {
            return;
        }
        
        // Without a target or a method name nothing is sent, and the label keeps its last text.
        if( _target == null || _methodName == null || _methodName == string.Empty )
        {
            return;
        }
        
         _target.SendMessage(_methodName , this);        
    }

    public void SetLeftTime(string leftTime)
    {
        if (_leftTimeLabel == null)
        {
            return;
        }

        // Showing the label here undoes an earlier HideLeftTimeLabel.
        _leftTimeLabel.gameObject.SetActive(true);
        
        _leftTimeLabel.text = leftTime;
    }

    public void HideLeftTimeLabel()
    {
        _leftTimeLabel.gameObject.SetActive(false);
    }
}
