/*
 * Draws an enemy thumbnail that is either covered by two locked-image halves or shows the enemy's
 * servant image, frame and type mark. SetCloseMode covers the slot and setData shows an enemy with
 * the halves hidden. OpenImage plays the reveal: it loads the enemy image behind the covers,
 * shakes the halves, slides them apart, hides them and then invokes the caller's callback.
 * CloseImage cancels cover animations and restores the halves' rest positions, which SetCloseMode
 * and OpenImage both rely on before animating.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnemyThumbnail : MonoBehaviour {
    /// <summary>
    /// Indexed by enemy type minus one, so type 1 maps to "irregular" and type 5 to "raidboss".
    /// </summary>
    static string[] enemyTypeMarkImageName = new string[] {
        "irregular",
        "boss",
        "exceptional",
        "intruder",
        "raidboss"
    };

    [SerializeField] UIImageView closeImageView1;
    [SerializeField] UIImageView closeImageView2;
    [SerializeField] UIImageView enemyImageView;
    [SerializeField] UIImageView enemyFrameImageView;
    [SerializeField] UIImageView enemyTypeMarkImageView;

    /// <summary>
    /// Rest positions of the two cover halves. Each reset and each animation step is measured from
    /// these fixed values, so shake offsets never build up between runs.
    /// </summary>
    static float _originalcloseImageView1PositionX = 5f;
    static float _originalcloseImageView1PositionY = 5f;

    static float _originalcloseImageView2PositionX = 55f;
    static float _originalcloseImageView2PositionY = 5f;

    /// <summary>
    /// Resets the halves first, so a reveal that is still playing cannot leave them out of place.
    /// The locked texture arrives through a callback, so both halves can appear briefly before
    /// their image is set.
    /// </summary>
    public void SetCloseMode()
    {
        CloseImage();
        closeImageView1.gameObject.SetActive(true);
        closeImageView2.gameObject.SetActive(true);

        ResourceManager.Inst.LoadTexture(GameSetting.Inst.LockedFeedThumbnail, delegate(Texture tex) {
            closeImageView1.image = tex;
            closeImageView2.image = tex;
        });

        enemyFrameImageView.SetTk2dImage("frame_0");
        enemyTypeMarkImageView.gameObject.SetActive(false);
    }

    public void setData(string idEnemy)
    {
        closeImageView1.gameObject.SetActive(false);
        closeImageView2.gameObject.SetActive(false);

        int servantID = DatatableManager.GetEnemyServantID(idEnemy);

        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(servantID, ServantImageType.Thumb), delegate(Texture tex) {
            enemyImageView.image = tex;
        });

        // The frame sprite name comes from the servant attribute; for example, attribute 3 gives
        // "frame_3".
        enemyFrameImageView.SetTk2dImage(string.Format("frame_{0}", DatatableManager.GetServantAttributeByID(servantID)));

        enemyTypeMarkImageView.gameObject.SetActive(true);

        int et = DatatableManager.GetEnemyType(idEnemy);
        // An out-of-range type falls back to 1. For example, type 0 or 6 shows "irregular", while
        // type 5 passes the check and indexes 4, "raidboss".
        if(et < 1 || et > enemyTypeMarkImageName.Length)
        {
            et = 1;
        }
        enemyTypeMarkImageView.SetTk2dImage(enemyTypeMarkImageName[et - 1]);
    }

    /// <summary>
    /// Loads only the enemy image. The frame and type mark are left as they are, so setData or
    /// SetCloseMode decides those.
    /// </summary>
    public void OpenImage(string idEnemy, Action endOfAnimation)
    {
        int servantID = DatatableManager.GetEnemyServantID(idEnemy);

        ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(servantID, ServantImageType.Thumb), delegate(Texture tex) {
            enemyImageView.image = tex;
        });

        closeImageView1.StopAllAnimation(true);
        closeImageView2.StopAllAnimation(true);

        closeImageView1.transform.localPosition = new Vector3(_originalcloseImageView1PositionX, _originalcloseImageView1PositionY, closeImageView1.transform.localPosition.z);
        closeImageView2.transform.localPosition = new Vector3(_originalcloseImageView2PositionX, _originalcloseImageView2PositionY, closeImageView2.transform.localPosition.z);

        float shakeAniTime = 0.04f;
        float moveAniTime = 0.2f;
        // Integer Random.Range(2, 5) yields 2, 3 or 4. The halves jitter outward and back twice in
        // 0.04-second steps. Each next step is chained only on closeImageView2's callback, which
        // assumes both halves finish together because they share the same duration.
        closeImageView1.ChangePositionAnimation(shakeAniTime, _originalcloseImageView1PositionX - UnityEngine.Random.Range(2, 5), _originalcloseImageView1PositionY + UnityEngine.Random.Range(2, 5), UIView.AnimationCurveOption.Linear);
        closeImageView2.ChangePositionAnimation(shakeAniTime, _originalcloseImageView2PositionX + UnityEngine.Random.Range(2, 5), _originalcloseImageView2PositionY - UnityEngine.Random.Range(2, 5), UIView.AnimationCurveOption.Linear, () => {
            closeImageView1.ChangePositionAnimation(shakeAniTime, _originalcloseImageView1PositionX, _originalcloseImageView1PositionY, UIView.AnimationCurveOption.Linear);
            closeImageView2.ChangePositionAnimation(shakeAniTime, _originalcloseImageView2PositionX, _originalcloseImageView2PositionY, UIView.AnimationCurveOption.Linear, () => {
                closeImageView1.ChangePositionAnimation(shakeAniTime, _originalcloseImageView1PositionX - UnityEngine.Random.Range(2, 5), _originalcloseImageView1PositionY - UnityEngine.Random.Range(2, 5), UIView.AnimationCurveOption.Linear);
                closeImageView2.ChangePositionAnimation(shakeAniTime, _originalcloseImageView2PositionX + UnityEngine.Random.Range(2, 5), _originalcloseImageView2PositionY + UnityEngine.Random.Range(2, 5), UIView.AnimationCurveOption.Linear, () => {
                    closeImageView1.ChangePositionAnimation(shakeAniTime, _originalcloseImageView1PositionX, _originalcloseImageView1PositionY, UIView.AnimationCurveOption.Linear);
                    closeImageView2.ChangePositionAnimation(shakeAniTime, _originalcloseImageView2PositionX, _originalcloseImageView2PositionY, UIView.AnimationCurveOption.Linear, () => {
                        // After the four shake steps (0.16 s), the halves slide 50 units outward
                        // over 0.2 s, for about 0.36 s in all.
                        closeImageView1.ChangePositionAnimation(moveAniTime, _originalcloseImageView1PositionX - 50f, _originalcloseImageView1PositionY, UIView.AnimationCurveOption.Linear);
                        closeImageView2.ChangePositionAnimation(moveAniTime, _originalcloseImageView2PositionX + 50f, _originalcloseImageView2PositionY, UIView.AnimationCurveOption.Linear, () => {
                            // The halves are hidden before the callback runs, so the callback sees
                            // the enemy image fully uncovered. A null callback is skipped.
                            closeImageView1.gameObject.SetActive(false);
                            closeImageView2.gameObject.SetActive(false);
                            
                            if(endOfAnimation != null) endOfAnimation();
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Changes only position, not visibility, so callers show or hide the halves themselves.
    /// </summary>
    public void CloseImage()
    {
        closeImageView1.StopAllAnimation(true);
        closeImageView2.StopAllAnimation(true);

        closeImageView1.transform.localPosition = new Vector3(_originalcloseImageView1PositionX, _originalcloseImageView1PositionY, closeImageView1.transform.localPosition.z);
        closeImageView2.transform.localPosition = new Vector3(_originalcloseImageView2PositionX, _originalcloseImageView2PositionY, closeImageView2.transform.localPosition.z);
    }
}
