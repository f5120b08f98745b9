/*
 * Lists the spots of a zone chosen in an earlier scene, and passes the tapped spot's ID to the
 * Servants scene. CustomInit reads the zone from dicSceneData["ListSpots"], loads the area
 * background and zone name, then calls makeDataList. makeDataList orders the zone's spots along
 * their NextID chain, ending at the user's current spot. The cell, count and select delegates all
 * index dataList, and DestroyScene stores the scroll offset under "ListSpots" when navigating
 * forward.
 */
using System.Collections.Generic;

using UnityEngine;

public class ListSpotsLogic : LSSceneLogic
{
    [SerializeField]
    private UIImageView BackgroundImageView;

    [SerializeField]
    private UITableView listSpotsTableView;

    [SerializeField]
    private GameObject ListSpotsCellPrefab;

    [SerializeField]
    private UILabel SubTitleLabel;

    [SerializeField]
    private ItemPopupView itemPopupView;

    /// <summary>
    /// Spots of the current zone; makeDataList removes the spots that come after the user's current
    /// spot.
    /// </summary>
    private List<_Datatable.Spot> spotListInZoneID = new List<_Datatable.Spot>();

    /// <summary>
    /// Copy of every dtSpot value, taken when the component is created; its count also bounds both
    /// chain walks.
    /// </summary>
    private List<_Datatable.Spot> spotList = new List<_Datatable.Spot>(Datatable.Inst.dtSpot.Values);

    private List<_Datatable.Spot> dataList = new List<_Datatable.Spot>();

    protected override void SceneInit()
    {
        base.SceneInit();

        SceneManager.Inst.SetDefaultBackbuttonDelegate();
        CustomInit();
    }

    public override void DestroyScene()
    {
        base.DestroyScene();

        // Only forward navigation stores the offset; the old key is removed first because
        // Dictionary.Add rejects duplicates.
        if (SceneManager.Inst.nextLoadDirection == SceneManager.LoadDirection.Next)
        {
            LSUIHandler.Inst.dicTableViewPositionY.Remove("ListSpots");
            LSUIHandler.Inst.dicTableViewPositionY.Add("ListSpots", listSpotsTableView.GetContentOffset().y);
        }
    }

    private void makeDataList()
    {
        dataList.Clear();

        // Drops any earlier spot selection before the list is rebuilt.
        LSUIHandler.Inst.dicSceneData.Remove("ListSpotsToServants");

        if (LSUIHandler.Inst.dicSceneData.ContainsKey("ListSpots"))
        {
            int zoneID = (int)LSUIHandler.Inst.dicSceneData["ListSpots"];
            // The user's current spot decides how far along the chain the list goes.
            int exploringSpotID = LSHandler.Inst.user.idSpot;

            // 해당 지역에 있는 스팟리스트를 가져옴
            spotListInZoneID = spotList.FindAll(delegate (_Datatable.Spot tempSpot)
            {
                return tempSpot.ZoneID == zoneID;
            });

            // 이동해온 스팟을 가져옴
            _Datatable.Spot possibleSpot = spotListInZoneID.Find(delegate (_Datatable.Spot obj)
            {
                return obj.ID == exploringSpotID;
            });

            // 이동해온 스팟과 이전 스팟 가져오고 리스트에서 제외
            if (possibleSpot != null)
            {
                // Removes each type-1 spot after the current one along the NextID chain; when Find
                // returns null, Remove(null) does nothing and the loop ends, and the
                // spotList.Count bound ends the walk even if the chain loops.
                for (int i = 0; i < spotList.Count && possibleSpot != null; i++)
                {
                    possibleSpot = spotListInZoneID.Find(delegate (_Datatable.Spot obj)
                    {
                        return obj.ID == possibleSpot.NextID && obj.TypeID == 1;
                    });
                    spotListInZoneID.Remove(possibleSpot);
                }
            }

            // 시작 스팟부터 순서를 가져옴
            _Datatable.Spot startSpot = spotListInZoneID.Find(delegate (_Datatable.Spot obj)
            {
                return obj.ID == Datatable.Inst.dtZone[zoneID].StartSpotID && obj.TypeID == 1;
            });

            if (startSpot != null)
            {
                // Walks on from the zone's start spot, which stops at the current spot because
                // later spots were removed; e.g. for chain A→B→C→D with the user at B, the list is
                // A, B.
                for (int i = 0; i < spotList.Count && startSpot != null; i++)
                {
                    dataList.Add(startSpot);
                    startSpot = spotListInZoneID.Find(delegate (_Datatable.Spot obj)
                    {
                        return obj.ID == startSpot.NextID && obj.TypeID == 1;
                    });
                }
            }
            else
            {
                dataList.Clear();
                // Without a type-1 start spot, the whole zone list is shown in table order, and
                // dataList becomes that same list object.
                dataList = spotListInZoneID;
            }
        }
    }

    public void CustomInit()
    {
        // With no zone id the table is never wired.
        if (!LSUIHandler.Inst.dicSceneData.ContainsKey("ListSpots"))
        {
            return;
        }

        // The background is loaded only when MapSpots holds a known area id.
        if (LSUIHandler.Inst.dicSceneData.ContainsKey("MapSpots") && Datatable.Inst.dtArea.ContainsKey((int)LSUIHandler.Inst.dicSceneData["MapSpots"]))
        {
            ResourceManager.Inst.LoadTexture(Datatable.Inst.dtArea[(int)LSUIHandler.Inst.dicSceneData["MapSpots"]].Image,
            delegate (Texture obj)
            {
                BackgroundImageView.image = obj;
            });
        }
        if (Datatable.Inst.dtZone.ContainsKey((int)LSUIHandler.Inst.dicSceneData["ListSpots"]))
        {
            SubTitleLabel.text = Datatable.Inst.dtZone[(int)LSUIHandler.Inst.dicSceneData["ListSpots"]].Name;
        }

        makeDataList();

        listSpotsTableView.makeCellDelegate = MakeCell;
        listSpotsTableView.countOfCellDelegate = CountOfCell;
        listSpotsTableView.selectCellDelegate = SelectCellDelegate;

        listSpotsTableView.Reload();
    }

    private GameObject MakeCell(UITableView tableView, int index)
    {
        GameObject tableViewCellObject = null;

        // Uses pool identifier ListSpotsCellPrefab; a new prefab instance is made when no pooled
        // cell is free.
        tableViewCellObject = tableView.GetCellObjectInReusedPool("ListSpotsCellPrefab");

        if (tableViewCellObject == null)
        {
            tableViewCellObject = Instantiate(ListSpotsCellPrefab) as GameObject;
        }
        tableViewCellObject.GetComponent<UITableViewListSpotsCell>().setData(dataList[index], delegate ()
        {
            itemPopupView.Show(dataList[index].RWD_Info);
        });
        return tableViewCellObject;
    }

    private int CountOfCell(UITableView tableView)
    {
        return dataList.Count;
    }

    private void SelectCellDelegate(UITableView tableView, int index, UITableViewCell cell)
    {
        // While an exploration is running (idExploreSpot is non-zero), a tap shows an alert and
        // goes back instead of selecting.
        if (LSHandler.Inst.user.idExploreSpot != 0)
        {
            SSAlertView.ShowConfirmAlertView(UIText.MAPSPOTS_ALREADY_EXPLORING,
            delegate (UIAlertView alertView)
            {
                LSUIHandler.Inst.dicSceneData.Remove("ListSpotsToServants");
                SceneManager.Inst.BackSceneAsync();
            });

            return;
        }

        LSUIHandler.Inst.dicSceneData.Remove("ListSpotsToServants");
        // The spot ID is stored as long under ListSpotsToServants for the Servants scene.
        LSUIHandler.Inst.dicSceneData.Add("ListSpotsToServants", (long)dataList[index].ID);
        SceneManager.Inst.LoadSceneAsync("Servants");
    }

    private void TouchBackButton(UIButton button)
    {
        SceneManager.Inst.BackSceneAsync();
    }
}
