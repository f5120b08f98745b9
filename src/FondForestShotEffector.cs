/*
 * Flies shot particles along a curve from a start point to an end point and plays a hit effect on
 * arrival. PlayNormalShot starts a coroutine that plays a sound, takes an inactive particle from
 * the pool, picks a random control point and registers a 0-to-1 float animation whose shot data is
 * stored under that animation. Update advances every registered animation by the frame time. The
 * apply callback moves the particle along a quadratic Bezier curve. When an animation completes,
 * the shot stops, the hit particle plays at the end point, the callback runs and the entry is
 * dropped.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class FondForestShotEffector : MonoBehaviour {
    [SerializeField] private STParticleController _hitParticles;
    /// <summary>
    /// Flight time in seconds for each shot.
    /// </summary>
    [SerializeField] private float _shotTime = 0.5f;

    /// <summary>
    /// Pool of shot particles; a particle counts as free when its game object is inactive.
    /// </summary>
    [SerializeField] private List<STParticleController> _shotParticles = new List<STParticleController>();


    private List<UIViewAnimationInfo_Float> _animationInfos = new List<UIViewAnimationInfo_Float> ();
    private Dictionary<UIViewAnimationInfo_Float, ShotAnimationData> _animationDatas = new Dictionary<UIViewAnimationInfo_Float, ShotAnimationData>();

    struct ShotAnimationData {
        public Vector2 startPosition;
        public Vector2 endPosition;
        public Vector2 viaPosition;

        public STParticleController shotParticle ;
        public STParticleController hitParticle;

        public System.Action endOfAnimationDelegate;


        public ShotAnimationData(Vector2 start, Vector2 end, Vector2 via, STParticleController shot,STParticleController hit ,System.Action endOfAnimation) {
            startPosition = start;
            endPosition = end;
            viaPosition = via;
            shotParticle = shot;
            hitParticle = hit;
            endOfAnimationDelegate = endOfAnimation;
        }

    }

    private void Update() {

        var time = Time.deltaTime;
        for (int i = 0; i < _animationInfos.Count; i++) {
            if (_animationInfos[i].CalculateAnimation(time)) {
                var info = _animationInfos[i];
                // Decrementing i keeps the loop from skipping the entry that shifts into the
                // removed slot.
                _animationInfos.RemoveAt(i--);
                CompleteShotAnimation( info );
            }

        }


    }

    public void PlayNormalShot(Vector2 startPosition, Vector2 endPosition) {
        StartCoroutine(CoPlay(startPosition, endPosition, _hitParticles, 0f, null));
    }

	IEnumerator CoPlay(Vector2 startPosition, Vector2 endPosition, STParticleController hitParticle ,float delay ,System.Action endOfAnimation ) {
        if (delay > 0f)
           yield return new WaitForSeconds(delay);

        SoundManager.Inst.PlayEffect(SoundEffect.FOND_FOREST_SHOT);

        var shotParticle = _shotParticles.Find(oneShotPartcile => !oneShotPartcile.gameObject.activeSelf);
        // When every pooled particle is busy, the shot is dropped after its sound has already
        // played.
        if (shotParticle == null)
            yield break;

        shotParticle.Play();

        // The control point moves 120–140 units further in the direction of the start's x sign and
        // 90–110 units up, so shots from the left bow left and shots from the right bow right.
        var direction = startPosition.x < 0f ? -1 : 1;
        Vector2 viaPosition = new Vector2(startPosition.x + direction * Random.Range(120f, 140f), startPosition.y + Random.Range(90f, 110f));

        var animationInfo = new UIViewAnimationInfo_Float( _shotTime, 0f, 1f, ApplyShotAnimation, UIView.AnimationCurveOption.EaseOut);
        _animationInfos.Add(animationInfo);
        // The animation object itself is the key that links the apply and complete callbacks back
        // to this shot's data.
        _animationDatas.Add(animationInfo, new ShotAnimationData(startPosition, endPosition, viaPosition, shotParticle, hitParticle, endOfAnimation) );
    }

    private void ApplyShotAnimation( UIViewAnimationInfo animationInfo ) {
        var floatAnimationInfo = animationInfo as UIViewAnimationInfo_Float;
        if( !_animationDatas.ContainsKey(floatAnimationInfo))
            return;

        var data = _animationDatas[floatAnimationInfo];
        var value = floatAnimationInfo.currentValue;

        data.shotParticle.transform.position = GetBezierCurvePosition(data.startPosition, data.endPosition, data.viaPosition, value, data.shotParticle.transform.position.z);


    }

    private void CompleteShotAnimation(UIViewAnimationInfo animationInfo) {
        var floatAnimationInfo = animationInfo as UIViewAnimationInfo_Float;
        if (!_animationDatas.ContainsKey(floatAnimationInfo))
            return;

        var data = _animationDatas[floatAnimationInfo];
        data.shotParticle.Stop();
        // The z value comes from the serialized hit particle, even when a different hit particle
        // was passed in.
        data.hitParticle.transform.position = new Vector3(data.endPosition.x, data.endPosition.y, _hitParticles.transform.position.z);
        data.hitParticle.Play();
        data.endOfAnimationDelegate?.Invoke();

        _animationDatas.Remove(floatAnimationInfo);

    }
    

    
    /// <summary>
    /// Quadratic Bezier: (1-t)²·start + 2(1-t)t·via + t²·goal. Example: t = 0.5 gives 0.25·start +
    /// 0.5·via + 0.25·goal.
    /// </summary>
    private Vector3 GetBezierCurvePosition(Vector2 startPosition, Vector2 goalPosition, Vector2 position, float value, float zPosition) {
        float value1, value2;

        var t2 = value * value;

        value1 = 1f - value;
        value2 = value1 * value1;


        return new Vector3(startPosition.x * value2 + 2f * position.x * value1 * value + goalPosition.x * t2,
                startPosition.y * value2 + 2f * position.y * value1 * value + goalPosition.y * t2, zPosition);

    }

}
