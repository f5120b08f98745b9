/*
 * Shows an actor's card count against its CARD_MAX on a slider; Init needs a non-null actor.
 */
using UnityEngine;
using UnityEngine.UI;


public class AlterSidianCharactorInfoView : MonoBehaviour
{
    [SerializeField]
    SliderController m_CardCountSlider;

    public void Init(PVPActor _actor)
    {
        m_CardCountSlider.SetData(_actor.iCount, _actor.CARD_MAX);
    }
}
