/*
 * Plays a star-class animation at a speed that survives while the object is inactive.
 */
using UnityEngine;

public class ServantRarityPlayer : MonoBehaviour
{
    [SerializeField]
    private Animation _starClassAnimation;
    private float _speed = 1f;

    public void Play()
    {
        gameObject.SetActive(true);
        this.SetSpeed(this._speed);
        this._starClassAnimation.Play(_starClassAnimation.clip.name);
    }

    public void SetSpeed(float speed)
    {
        this._speed = speed;
        // Inactive speeds are only stored; Play reapplies them after activation.
        if (this._starClassAnimation.gameObject.activeInHierarchy)
        {
            this._starClassAnimation[_starClassAnimation.clip.name].speed = speed;
        }
    }
}
