/*
 * Builds ready-made interface elements: a new GameObject is created, attached to the optional
 * parent and given a neutral local transform. The requested UIView-derived component is then added
 * to it. Its RedrawObjectForKitMaker hook runs once so the component can set itself up before it
 * is returned. Each typed Make method passes its default object name to MakeObject and casts the
 * result back to its own type.
 */
using UnityEngine;

public class UIKitMaker {
	/// <summary>
	/// With a null parent the new object stays at the scene root. The base UIView return type is
	/// why the typed wrappers cast.
	/// </summary>
	public static UIView MakeObject<ViewType>(string GameObjectName, Transform parent = null) where ViewType : UIView {
		var go = new GameObject(GameObjectName);
		// Parenting comes before the reset because assigning transform.parent keeps the world
		// position, so the zero and identity values below end up relative to the parent.
		if( parent != null ) {
			go.transform.parent = parent;
		}

		// 座標をリセット
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;


		// The factory-only hook runs right after the component is added, so subclasses can apply
		// their creation defaults here.
		var vi = go.AddComponent<ViewType>() as UIView;
		vi.RedrawObjectForKitMaker();
		return vi;
	}

	public static UIView MakeView(string gameObjectName = "view", Transform parent = null) {
		return MakeObject<UIView>(gameObjectName, parent);
	}
	public static UIControl MakeControl(string gameObjectName = "control", Transform parent = null) {
		// This cast always succeeds because MakeObject added exactly this component type.
		return (MakeObject<UIControl>(gameObjectName, parent) as UIControl);
	}
	public static UIImageView MakeImageView(string gameObjectName = "imageview", Transform parent = null) {
		return (MakeObject<UIImageView>(gameObjectName, parent) as UIImageView);
	}
    public static UISlicedImageView MakeSlicedImageView(string gameObjectName = "slicedimageview", Transform parent = null) {
        return (MakeObject<UISlicedImageView>(gameObjectName, parent) as UISlicedImageView);
    }
    public static UILabel MakeLabel(string gameObjectName = "label", Transform parent = null) {
		return (MakeObject<UILabel>(gameObjectName, parent) as UILabel);
	}
    public static UIImageLabel MakeImageLabel(string gameObjectName = "imagelabel", Transform parent = null) {
        return (MakeObject<UIImageLabel>(gameObjectName, parent) as UIImageLabel);
    }
    public static UIButton MakeButton(string gameObjectName = "button", Transform parent = null) {
		return (MakeObject<UIButton>(gameObjectName, parent) as UIButton);
	}
    public static UIScrollView MakeScrollView(string gameObjectName = "scrollview", Transform parent = null) {
        return (MakeObject<UIScrollView>(gameObjectName, parent) as UIScrollView);
    }
	public static UITableView MakeTableView(string gameObjectName = "tableview", Transform parent = null) {
		return (MakeObject<UITableView>(gameObjectName, parent) as UITableView);
	}
	public static UITableViewCell MakeTableViewCell(string gameObjectName = "tableviewcell", Transform parent = null) {
		return (MakeObject<UITableViewCell>(gameObjectName, parent) as UITableViewCell);
	}

}
