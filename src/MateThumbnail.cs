/*
 * Holds a servant image view and a servant id, with no behavior.
 */
using UnityEngine;

public class MateThumbnail : MonoBehaviour
{
    [SerializeField]
    private UIImageView ServantImage;

    private int _ServantID;
}
