/*
 * Shows a row of servant thumbnails for forest entries and animates them. Awake hides every slot
 * and records each slot's starting local position. SetData copies the list, fills as many slots as
 * there are entries and hides the rest, then starts a staggered flip-in across the filled slots,
 * either in order or reversed. Pop fades the first visible slot downward, moves it to the end of
 * the slot list, and slides each later visible slot into the place of the one before it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FondForestThumbnailRail : MonoBehaviour {
    [System.Serializable]
    private struct ThumbnailInfo {
        public UIView view;
        public ServantThumbnail servantThumbnail;
        public UIImageView backImageView;
        public UIImageView conditionImageView;

    }

    [SerializeField] private List<ThumbnailInfo> _thumbnailInfos = new List<ThumbnailInfo>();
    /// <summary>
    /// Indexed by fond level, so each entry's iFondLevel must be a valid index into this list.
    /// </summary>
    [SerializeField] private List<string> _conditionSpriteName = new List<string>();
    /// <summary>
    /// Recorded by index in Awake; a refresh puts the slot now at index i back at position i.
    /// </summary>
    private List<Vector3> _originalPosition = new List<Vector3>();

    private List<LSHandler.FondForest> _fondForests = new List<LSHandler.FondForest>();

    private void Awake() {

        for (int i =0; i< _thumbnailInfos.Count; i++) {
            _thumbnailInfos[i].view.gameObject.SetActive(false);
            _originalPosition.Add(_thumbnailInfos[i].view.transform.localPosition);
        }
    }  

    public void SetData(List<LSHandler.FondForest> fondForests, bool isReverseAnimation) {
        _fondForests.Clear();
        // A null list leaves the stored data empty and the thumbnails unchanged.
        if (fondForests == null)
            return;

        for (int i = 0; i < fondForests.Count; i++)
            _fondForests.Add(fondForests[i]);

        UpdateServantThumbnail(isReverseAnimation);
    }

    public void Pop() {
        // Counts active slots and treats them as the leading ones, which the refresh and the
        // reordering in PopThumbnailAnimation keep true.
        var count = _thumbnailInfos.Count(oneThumbnailInfo => oneThumbnailInfo.view.gameObject.activeSelf);

        if (count > 0) {
            PopThumbnailAnimation(_thumbnailInfos[0]);
        }

        // 기존 하나를 pop 한다 

        if (count > 1) {
            
            for (int i=1; i< count; i++) {
                // Slot i slides to the resting position of slot i-1, shifting the row along by
                // one.
                PullThumbnailAnimation(_thumbnailInfos[i], _originalPosition[i - 1]);
            }
        
        }
    }
    private void UpdateServantThumbnail(bool isReverseAnimation) {
        // Example: 6 slots and 4 entries fill slots 0–3 and hide slots 4 and 5.
        var count = Mathf.Min(_thumbnailInfos.Count, _fondForests.Count);
        List<ThumbnailInfo> thumnInfos = new List<ThumbnailInfo>();


        for (int i = 0; i < count; i++) {
            _thumbnailInfos[i].view.gameObject.SetActive(true);
            _thumbnailInfos[i].view.transform.localPosition = _originalPosition[i];
            _thumbnailInfos[i].view.alpha = 1f;
            _thumbnailInfos[i].servantThumbnail.setData(_fondForests[i].idServant, false, false);
            var conditionLevel = _fondForests[i].iFondLevel;
            _thumbnailInfos[i].conditionImageView.SetTk2dImage(_conditionSpriteName[conditionLevel], null);
            if (!isReverseAnimation) {
                thumnInfos.Add(_thumbnailInfos[i]);
            }
            else {
                // Inserting at the front reverses the order, so the last filled slot starts its
                // animation first.
                thumnInfos.Insert(0, _thumbnailInfos[i]);
            }
        }

        for (int i = count; i < _thumbnailInfos.Count; i++) {
            _thumbnailInfos[i].view.gameObject.SetActive(false);
        }

        for (int i = 0; i < thumnInfos.Count; i++) {
            // Each slot starts 0.08 seconds after the previous one.
            UpdateThumbnailAnimation(thumnInfos[i], i *0.08f);
        }
       
    }

    private void UpdateThumbnailAnimation(ThumbnailInfo thumbnailInfo, float delay) {
        thumbnailInfo.backImageView.gameObject.SetActive(false);
        thumbnailInfo.servantThumbnail.gameObject.SetActive(false);
        thumbnailInfo.conditionImageView.gameObject.SetActive(false);

        // Stops any running animation on the slot before the new sequence begins.
        thumbnailInfo.view.StopAllAnimation();

        thumbnailInfo.view.PerformEvent( view => {
            thumbnailInfo.backImageView.gameObject.SetActive(true);
            // Three chained scale steps run with only the card back visible; the back is then
            // swapped for the thumbnail and condition icon, and a final scale step finishes the
            // flip.
            thumbnailInfo.view.ChangeScaleAnimation(0.15f, 0.2f, 1f, UIView.AnimationCurveOption.Linear, () => {
                thumbnailInfo.view.ChangeScaleAnimation(0.08f, 1f, 1f, UIView.AnimationCurveOption.Linear, () => {
                    thumbnailInfo.view.ChangeScaleAnimation(0.15f, 0.2f, 1f, UIView.AnimationCurveOption.Linear, () => {

                        thumbnailInfo.backImageView.gameObject.SetActive(false);
                        thumbnailInfo.servantThumbnail.gameObject.SetActive(true);
                        thumbnailInfo.conditionImageView.gameObject.SetActive(true);

                        thumbnailInfo.view.ChangeScaleAnimation(0.08f, 1f, 1f);
                    });
                });

            });

        },delay);
    }

    private void PopThumbnailAnimation(ThumbnailInfo thumbnailInfo) {
        thumbnailInfo.view.ChangePositionAnimation(0.4f, thumbnailInfo.view.transform.localPosition.x, thumbnailInfo.view.transform.localPosition.y - 100f, UIView.AnimationCurveOption.EaseOut);
        thumbnailInfo.view.ChangeAlphaAnimation(0.4f, 0f, UIView.AnimationCurveOption.EaseOut, () => {
            thumbnailInfo.view.gameObject.SetActive(false);
            // Remove matches the struct by field equality; moving the popped slot to the end keeps
            // the visible slots at the front of the list.
            _thumbnailInfos.Remove(thumbnailInfo);
            _thumbnailInfos.Add(thumbnailInfo);
        });


    }

    private void PullThumbnailAnimation(ThumbnailInfo thumbnailInfo, Vector3 goalPosition) {
        // Overshoots 10 units to the left of the target, then settles onto it.
        thumbnailInfo.view.ChangePositionAnimation(0.25f, goalPosition.x - 10f, goalPosition.y, UIView.AnimationCurveOption.EaseOut, () => {
            thumbnailInfo.view.ChangePositionAnimation(0.15f, goalPosition.x, goalPosition.y, UIView.AnimationCurveOption.EaseOut);
        });

    }

}
