/*
 * Plays an effect by activating its object and reports whether its main particle system is still
 * playing.
 */
using UnityEngine;

public class ServantMakeupOpen : MonoBehaviour
{
    [SerializeField] private ParticleSystem _mainParitcleSystem;

    public bool isPlaying
    {
        get
        {
            return _mainParitcleSystem.isPlaying;
        }
    }

    public void Play()
    {
        this.gameObject.SetActive(true);
    }
}
