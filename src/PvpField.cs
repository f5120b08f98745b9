/*
 * Holds the ally and enemy TeamPositions and turns a side flag and a position index into the
 * transform for that spot, by forwarding the index to the chosen side's TeamPositions.
 */
using UnityEngine;
using UnityEngine.UI;

public class PvpField : MonoSingle<PvpField>
{
    [SerializeField] TeamPositions m_AllyPoivot;
    [SerializeField] TeamPositions m_EnemyPoivot;

    [SerializeField] CanvasScaler m_CanvasScalerRef;

    public Transform AllyPoivot
    {
        get { return m_AllyPoivot.transform; }
    }

    public Transform EnemyPoivot
    {
        get { return m_EnemyPoivot.transform; }
    }

    public Transform GetTransform(bool isEnemy, int posIndex)
    {
        var teamPivot = isEnemy ? m_EnemyPoivot : m_AllyPoivot;
        var target = teamPivot.GetTransform(posIndex);
        return target;
    }

    // Start is called before the first frame update
    void Start()
    {
        if(m_CanvasScalerRef != null)
        {
        }
    }
}
