/*
 * A table row that records its scale at Awake so the table can squash its height during
 * animations, toggles an optional selected object through isSelected, and shows or hides a
 * highlight background on touch.
 */
using UnityEngine;

public class UITableViewCell : UIView
{
	public string reuseidentifier;
	[SerializeField]
	private bool _isSelected = false;
	public GameObject selectedObject = null;
	public UIView cellBackgroundView = null;

	[HideInInspector]
	public Vector3 originalLocalScale;

	/// <summary>
	/// Setting the flag immediately syncs selectedObject.
	/// </summary>
	public bool isSelected { get { return _isSelected; } set { _isSelected = value; SetActiveSelectedView(); } }

	void CustomInit()
	{
		originalLocalScale = this._transformRef.localScale;
	}

	protected new virtual void Awake()
	{
		base.Awake();
		CustomInit();
	}

	public void ShowCellBackgroundView()
	{
		if (cellBackgroundView != null)
		{
			cellBackgroundView.gameObject.SetActive(true);
		}
	}

	public void HideCellBackgroundView()
	{
		if (cellBackgroundView != null)
		{
			cellBackgroundView.gameObject.SetActive(false);
		}
	}

	protected virtual void SetActiveSelectedView()
	{
		if (selectedObject != null)
		{
			selectedObject.SetActive(_isSelected);
		}
	}
}
