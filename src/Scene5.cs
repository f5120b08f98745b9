/*
 * Scene whose main object is its canvas. On Start it lets the TopBar adapt the canvas to the
 * resolution.
 */
using UnityEngine;

public class Scene5 : Scene
{
	public Canvas mainCanvas;

	protected override GameObject mainObject
	{
		get
		{
			return this.mainCanvas != null ? this.mainCanvas.gameObject : null;
		}
	}

	// Awake()は初期化を行う
	public void Awake ()
	{
		base.Awake();
	}

	// Start is called before the first frame update
	public void Start () 
	{
		base.Start();

		if (TopBar.Inst != null) 
		{
			TopBar.Inst.CheckResolution (null, this.mainCanvas.gameObject);
		}
		else 
		{
			// With no TopBar, the object is detached, set to world scale 1 and reattached;
			// SetParent keeps world scale by default, so the local scale then offsets the parent's
			// scale.
			Transform tempParent = base.transform.parent;
			base.transform.SetParent (null);
			base.transform.localScale = Vector3.one;
			base.transform.SetParent (tempParent);
		}
	}
}
