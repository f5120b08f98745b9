/*
 * Shows the objects in m_List one at a time, stepping to the next every 0.3 seconds while enabled
 * and wrapping back to the first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameObjectActiveAni : MonoBehaviour {

    public List<GameObject> m_List = new List<GameObject>();

    /// <summary>
    /// Kept across disable, so re-enabling resumes at the last shown object.
    /// </summary>
    int index = 0;

    void OnEnable()
    {
        m_List[index].SetActive(true);
        Invoke("ActiveUpdate", 0.3f);
    }

    void OnDisable()
    {
        CancelInvoke("ActiveUpdate");
    }

    void ActiveUpdate()
    {
        m_List[index].SetActive(false);

        if(++index >= m_List.Count)
        {
            index = 0;
        }

        m_List[index].SetActive(true);

        Invoke("ActiveUpdate", 0.3f);
    }
}
