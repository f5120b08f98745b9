/// <summary>
/// Pooled entry for a PvP pack: Init stores the pack, loads its PackImage texture, and wraps the
/// whole texture in a sprite pivoted at its centre.
/// </summary>
public class BattleRewardPackItem : MonoPoolObject
{
	[UnityEngine.SerializeField]
	private UnityEngine.UI.Image m_Tumbnail;

	private _Datatable.PvPPack m_Pack;

	public void Init(_Datatable.PvPPack pack)
	{
		m_Pack = pack;
		ResourceManager.Inst.LoadTexture(pack.PackImage, delegate(UnityEngine.Texture tex)
		{
			// The loaded texture must be a Texture2D for this cast to succeed.
			m_Tumbnail.sprite = UnityEngine.Sprite.Create((UnityEngine.Texture2D)tex, new UnityEngine.Rect(0f, 0f, (float)tex.width, (float)tex.height), UnityEngine.Vector2.one * 0.5f);
		});
	}
}
