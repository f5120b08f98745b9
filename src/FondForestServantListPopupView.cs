/*
 * Builds and shows a popup listing the servants that can be won from the forest. MakeData collects
 * reward groups from forest rows with non-zero probability, split by the IsAdmin flag. It then
 * gathers each reward servant that exists in the servant table into a set, which removes
 * duplicates, and sorts the result. An empty result leaves the popup closed. Otherwise the table
 * delegates are set, and Init sizes the background, table, scroll bar, confirm button and mask to
 * the visible row count before the show animation runs.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class FondForestServantListPopupView : MonoBehaviour {
	[SerializeField] private UIView mainView;
	[SerializeField] private UISlicedImageView backgroundImageView;
	[SerializeField] private UISlicedImageView tableViewBackgroundImageView;
	[SerializeField] private UISlicedImageView tableViewScrollBarBackgroundImageView;
	[SerializeField] private UITableView servantTableView;
	[SerializeField] private UIButton confirmButton;
	[SerializeField] private UIMaskView bottomMaskView;
	[SerializeField] private GameObject itemTableViewCellPrefab;

	/// <summary>
	/// Background height when maxCellCount rows are visible; each missing row shrinks it by one
	/// cell height.
	/// </summary>
	[SerializeField] private float originalBackgroundHeight = 770f;
	[SerializeField] private int maxCellCount = 5;

	public System.Action endOfHideItemPopupViewAnimationDelegate;

	private List<FondForestServant> _fondForestServants = new List<FondForestServant>();

	public bool isShow => gameObject.activeInHierarchy;

	public void Show() {
		MakeData();

		if (_fondForestServants.Count <= 0)
			return;

		servantTableView.countOfCellDelegate = CountOfCell;
		servantTableView.makeCellDelegate = MakeCell;
		Init();

		AnimationEffect.PopupShowAnimation(mainView);
	}       
	public void Hide() {
		// Hide requests are ignored while the popup is still animating.
		if (mainView.isAnimationPlaying)
			return;
		AnimationEffect.PopupHideAnimation(mainView, () => {
			endOfHideItemPopupViewAnimationDelegate?.Invoke();
		});
	}

	private void TouchConfirmButton(UIButton button) {
		Hide();
	}
	private void Init() {
		gameObject.SetActive(true);

		int count = Mathf.Min(maxCellCount, _fondForestServants.Count);
		// The scroll bar background is shown only when there are more servants than visible rows.
		tableViewScrollBarBackgroundImageView.gameObject.SetActive(_fondForestServants.Count > maxCellCount);

		// Example: maxCellCount 5, three servants and 100-unit cells give a background of 770 - 2
		// * 100 = 570.
		backgroundImageView.height = originalBackgroundHeight - (maxCellCount - count) * servantTableView.heightOfCell;
		// One cell height per visible row, plus 2 units.
		servantTableView.height = servantTableView.heightOfCell * count + 2f;
		tableViewBackgroundImageView.height = servantTableView.height;
		tableViewScrollBarBackgroundImageView.height = servantTableView.height - 28f;

		// The layout stacks downward: the table starts at the bottom edge of its background, the
		// confirm button sits 20 units below the table's position, and the mask height follows the
		// table's position.
		servantTableView.transform.localPosition = new Vector3(servantTableView.transform.localPosition.x, tableViewBackgroundImageView.transform.localPosition.y - tableViewBackgroundImageView.height, servantTableView.transform.localPosition.z);

		confirmButton.transform.localPosition = new Vector3(confirmButton.transform.localPosition.x, servantTableView.transform.localPosition.y - confirmButton.height - 20f, confirmButton.transform.localPosition.z);

		bottomMaskView.height = servantTableView.transform.localPosition.y + 6f;

		servantTableView.Reload();
	}

	private void MakeData() {
		_fondForestServants.Clear();
		HashSet<int> isNotAdmins = new HashSet<int>();
		HashSet<int> isAdmins = new HashSet<int>();
		// The set compares the struct by its fields, so a servant reached through several reward
		// rows of the same kind is listed once; reached as both admin and non-admin, it appears
		// twice.
		HashSet<FondForestServant> flag = new HashSet<FondForestServant>();

		foreach (var data in Datatable.Inst.dtFondForest) {
			if (data.Value.Prob == 0)
				continue;

			if (data.Value.IsAdmin == 0)
				isNotAdmins.Add(data.Value.NumGroup);
			else
				isAdmins.Add(data.Value.NumGroup);

		}

		foreach (var data in Datatable.Inst.dtFondReward) {
			// A group present in both sets counts as admin, because that check runs first.
			if (isAdmins.Contains(data.Value.NumGroup) && Datatable.Inst.dtServant.ContainsKey(data.Value.Servant_ID))
				flag.Add(new FondForestServant(data.Value.Servant_ID, true));
			else if (isNotAdmins.Contains(data.Value.NumGroup) && Datatable.Inst.dtServant.ContainsKey(data.Value.Servant_ID))
				flag.Add(new FondForestServant(data.Value.Servant_ID, false));

		}


		_fondForestServants = flag.ToList();
		_fondForestServants.Sort(FondForestServantsComparer);


	}

	/// <summary>
	/// Puts admin entries first; between entries with the same flag, higher rarity comes first,
	/// then higher servant id.
	/// </summary>
	private int FondForestServantsComparer(FondForestServant fondForestServant1, FondForestServant fondForestServant2) {
		if (fondForestServant1.isAdministrator == fondForestServant2.isAdministrator) {
			int rarity1 = DatatableManager.GetServantRarityByID(fondForestServant1.idServant);
			int rarity2 = DatatableManager.GetServantRarityByID(fondForestServant2.idServant);
			if (rarity1 == rarity2)
				return fondForestServant2.idServant.CompareTo(fondForestServant1.idServant);

			return rarity2.CompareTo(rarity1);
		} else {

			if (fondForestServant1.isAdministrator)
				return -1;

			if (fondForestServant2.isAdministrator)
				return 1;
			return 0;
		}
	}

	private int CountOfCell(UITableView tableView) {
		return _fondForestServants.Count;
	}

	private GameObject MakeCell(UITableView tableView, int index) {
		// Reuses a pooled cell of the item-popup cell type and instantiates the prefab only when
		// the pool has none.
		GameObject cellObject = tableView.GetCellObjectInReusedPool(typeof(UITableViewItemPopupCell).Name);
		if (cellObject == null) {

			cellObject = Instantiate(itemTableViewCellPrefab);
		}

		cellObject.GetComponent<UITableViewItemPopupCell>().SetFondForestGetServant(_fondForestServants[index].idServant, _fondForestServants[index].isAdministrator);

		return cellObject;
	}

	struct FondForestServant {
        public int idServant;
		public bool isAdministrator;

		public FondForestServant(int idServant, bool isAdministrator ) {
            this.idServant = idServant;
			this.isAdministrator = isAdministrator;
		}
		/// <summary>
		/// Hashes both fields, matching the field-by-field equality the set relies on.
		/// </summary>
		public override int GetHashCode() {
            return idServant.GetHashCode() ^ isAdministrator.GetHashCode();
        }
	}
}
