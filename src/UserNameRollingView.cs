/*
 * Label that alternates between a user's name and that user's trophy, shown as an item image with
 * its effect description. SetData makes the view playable only when the trophy id exists in the
 * item table. When isAutoAnimatioin is set, the view then rolls on its own every 1.5 seconds
 * through PlayAnimation. Each switch fades the visible part to alpha 0 over 0.2 seconds, swaps the
 * active objects in the completion callback, and fades the other part in. ShowName and ShowTrophy
 * set the state directly and are called by UserNameRollingViewGroup.
 */
using UnityEngine;

public class UserNameRollingView : MonoBehaviour
{
	[SerializeField]
	private UILabel nameLabel;
	
	[SerializeField]
	private UIView trophyView;
	
	[SerializeField]
	private UIImageView trophyImage;
	
	[SerializeField]
	private UILabel trophyNameLabel;
	
	[SerializeField]
	private bool isAutoAnimatioin;
	
	private bool isPlayable;

	public void SetData(string name, int idTrophyItem)
	{
		nameLabel.text = name;
		
		if(Datatable.Inst.dtItem.ContainsKey(idTrophyItem))
		{	
			isPlayable = true;
			
			// Load trophy image.
			ResourceManager.Inst.LoadTexture(DatatableManager.GetItemImageName(idTrophyItem), delegate(Texture texture) {
	            trophyImage.image = texture;
	        });
			trophyNameLabel.text = Datatable.Inst.dtItem[idTrophyItem].DescEffect;
			
			// Set trophy position.
			if(trophyNameLabel.alignment == UITextAlignment.Right)
			{
				Vector3 position = trophyImage.transform.localPosition;
				// Subtracting the rendered text width and 2 more units from the label's x places
				// the image just left of the text. For example, a label at x 100 with width 60
				// puts the image at x 38.
				position.x = trophyNameLabel.transform.localPosition.x - trophyNameLabel.renderer.bounds.size.x - 2f;
				trophyImage.transform.localPosition = position;
			}
			
			if(isAutoAnimatioin)
			{
				// Cancelling first keeps repeated SetData calls from stacking timers. The view
				// then restarts showing the name, with the trophy hidden.
				CancelInvoke("PlayAnimation");
				
		        nameLabel.alpha = 1f;
		        nameLabel.gameObject.SetActive(true);
				
				trophyView.alpha = 0f;
				trophyView.gameObject.SetActive(false);

				InvokeRepeating("PlayAnimation", 1.5f, 1.5f);
			}
		}
		else
		{
			isPlayable = false;

			CancelInvoke("PlayAnimation");
			
			nameLabel.alpha = 1;
			nameLabel.gameObject.SetActive(true);
			trophyView.gameObject.SetActive(false);
		}
	}

	public bool IsPlayable()
	{
		return isPlayable;
	}
	
	private void PlayAnimation()
    {
        if (!isPlayable)
        {
            return;
        }
        
        // The trophy's active state marks the current phase, so an active trophy means it is time
        // to fade back to the name.
        if (trophyView.gameObject.activeInHierarchy)
        {
            ShowNameAnimation();
        } else
        {
            ShowTrophyAnimation();
        }
	}
	
	public void ShowNameAnimation()
	{
		trophyView.ChangeAlphaAnimation(0.2f, 0f, UIView.AnimationCurveOption.Linear, NameAnimationComplete, null, 1);
	}
	
	public void ShowTrophyAnimation()
	{
		nameLabel.ChangeAlphaAnimation(0.2f, 0f, UIView.AnimationCurveOption.Linear, TrophyAnimationComplete, null, 1);
	}

	public void ShowName(float alpha)
	{
		nameLabel.gameObject.SetActive(true);
		trophyView.gameObject.SetActive(false);
		nameLabel.alpha = alpha;
	}

	public void ShowTrophy(float alpha)
	{
		nameLabel.gameObject.SetActive(false);
		trophyView.gameObject.SetActive(true);
		trophyView.alpha = alpha;
	}

	private void NameAnimationComplete()
	{
        nameLabel.gameObject.SetActive(true);
        trophyView.gameObject.SetActive(false);
        
		nameLabel.ChangeAlphaAnimation(0.2f, 1f, UIView.AnimationCurveOption.Linear, null, null, 1);
	}
	
	private void TrophyAnimationComplete()
	{
        nameLabel.gameObject.SetActive(false);
        trophyView.gameObject.SetActive(true);
        
		trophyView.ChangeAlphaAnimation(0.2f, 1f, UIView.AnimationCurveOption.Linear, null, null, 1);
	}
}
