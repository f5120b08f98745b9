/*
 * Fills enemy thumbnails in order from a list of servant ids, one id per image view.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListSpotsEnemiesGroup : MonoBehaviour
{
    [SerializeField]
    private List<UIImageView> enemyImageVIewList = new List<UIImageView>();

    public void setData(List<int> enemyList)
    {
        // Stops at the shorter of the two lists, so extra ids or views are ignored and unused
        // views keep their earlier image.
        for (int index = 0; index < enemyList.Count && index < enemyImageVIewList.Count; index++)
        {
            setEnemyImage(index, enemyList[index]);
        }
    }

    private void setEnemyImage(int index, int enemyID)
    {
        if (Datatable.Inst.dtServant.ContainsKey(enemyID))
        {
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtServant[enemyID].ThumbImage,
            delegate (Texture obj)
            {
                enemyImageVIewList[index].image = obj;
            });
        }
        else
        {
            // Ids missing from dtServant get a placeholder image: the first slot gets the boss one
            // and every later slot the monster one.
            if (index == 0)
            {
                enemyImageVIewList[index].SetTk2dImage("emptyboss");
            }
            else
            {
                enemyImageVIewList[index].SetTk2dImage("emptymonster");
            }
        }
    }
}
