/*
 * Drives the battle camera through a "MoveTrans" pivot placed between the camera and its parent.
 * Panning, following and restoring all move the pivot, while shaking acts on the camera's own
 * transform. Init must run first: it builds the pivot and records the starting orthographic size
 * and pivot position that Restore later returns to. The FocusCam overloads reduce cards to one
 * world point, pan the pivot in X and Y unless a follow target is set, and zoom by lerping from
 * the saved size toward 140. LateUpdate keeps the pivot on the follow target each frame, and
 * Release puts the camera back under its old parent and destroys the pivot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
public class SkillCameraDirection : MonoSingle<SkillCameraDirection> 
{
	private Camera		m_Cam;
	private float		m_SaveCamSize;
	private Transform   m_FollowTarget = null;
	private Vector3		m_SaveCameraPos;
	private	float		m_MaxZoomSize		= 140f;
	private Transform	m_MoveTrans;
	private GameShaker	m_CamShaker;
	private	Transform	m_Oldparent;

	public		Transform FollowTarget		 { get { return m_FollowTarget; } set { m_FollowTarget = value; } } 

	public void Init()
	{
		m_Cam = GetComponent<Camera>();
		m_Oldparent = m_Trans.parent;
		
		m_MoveTrans = new GameObject("MoveTrans").transform;
		m_MoveTrans.SetParent(m_Oldparent);
		m_MoveTrans.position = m_Cam.transform.position;
		// With the camera under the pivot, pan tweens on the pivot and the shaker on the camera
		// act on separate transforms.
		m_Cam.transform.SetParent(m_MoveTrans);

		m_SaveCamSize = m_Cam.orthographicSize;
		m_SaveCameraPos = m_MoveTrans.position;
		m_CamShaker = m_Cam.transform.GetOrAddComponent<GameShaker>();
	}

	public void Release()
	{
		m_Cam.transform.SetParent(m_Oldparent);
		if (m_MoveTrans != null)
		{
			m_MoveTrans.DestroyGameObject();
			m_MoveTrans = null;
		}
	}
	/// <summary>
	/// 时间为0时，立即恢复到镜头原大小
	/// </summary>
	public Coroutine Restore(float time,LeanTweenType _type,System.Action _endCB=null)
	{
		return StartCoroutine(RestoreRoutine(time,_type,_endCB));
	}
	
	private IEnumerator RestoreRoutine(float time,LeanTweenType _type,System.Action _endCB)
	{
        if (time > 0f)
        {
            int tween = 0;
            LeanTween.value(gameObject, m_Cam.orthographicSize, m_SaveCamSize, time).setOnUpdate(delegate (float val)
            {
                m_Cam.orthographicSize = val;
            }).setEase(_type);
            tween = LeanTween.move(m_MoveTrans.gameObject, m_SaveCameraPos, time).setEase(_type).uniqueId;

            // Only the move tween's id is awaited. The size tween has the same duration, so it
            // finishes alongside it.
            while (ExtendMethod.IsTweening(tween))
            {
                yield return null;
            }
        }
        // The callback fires after the snap below. With time 0 it fires at once.
        // These assignments clear any leftover tween error, and with time 0 they are the whole
        // restore.
        m_Cam.orthographicSize = m_SaveCamSize; 
        m_MoveTrans.position = m_SaveCameraPos;
        _endCB?.Invoke();
    }

	/// <summary>
	/// 计算出当前镜头大小
	/// </summary>
	private float ComputeCameraSize(float camZoomInRate)
	{
		// For example, with a saved size of 100, a rate of 0.5 gives 120 and a rate of 1 gives
		// 140.
		float size = Mathf.Lerp(m_SaveCamSize, m_MaxZoomSize, camZoomInRate);
		return size;
	}

	/// <summary>
	/// 自动拉近镜头
	/// </summary>
	public Coroutine FocusCam(List<PVPCardForBattle> cards, float camZoomInRate, float time, LeanTweenType zoomType = LeanTweenType.linear, LeanTweenType moveType = LeanTweenType.linear)
	{
		Vector3 centerPos = SkillHelper.CenterPos(cards);
		return FocusCam(centerPos, camZoomInRate, time,zoomType,moveType);
	}
	/// <summary>
	/// 自动拉近镜头
	/// </summary>
	public Coroutine FocusCam(PVPCardForBattle card, float camZoomInRate, float time, LeanTweenType zoomType = LeanTweenType.linear, LeanTweenType moveType = LeanTweenType.linear)
	{
		return FocusCam(card.m_Trans.position, camZoomInRate, time,zoomType,moveType);
	}
	/// <param name="camZoomInRate">摄影机拉进镜头系数</param>
	public Coroutine FocusCam(Vector3 pos, float camZoomInRate, float time, LeanTweenType zoomType = LeanTweenType.linear, LeanTweenType moveType = LeanTweenType.linear)
	{
		return StartCoroutine(FocusCamRoutine(pos, camZoomInRate, time, zoomType, moveType));
	}

	private IEnumerator FocusCamRoutine(Vector3 pos,float camZoomInRate,float time,LeanTweenType zoomType,LeanTweenType moveType)
	{
		// While a follow target is set, LateUpdate owns the pivot position, so only the zoom is
		// tweened.
		if (m_FollowTarget == null)
		{
			TweenMoveXY(pos, time).setEase(moveType);
		}

		float size = ComputeCameraSize(camZoomInRate);
        // The coroutine ends when the zoom ends. The pan tween is not awaited.
        int tween = TweenSize(size, time).setEase(zoomType).uniqueId;
        while (ExtendMethod.IsTweening(tween))
        {
			yield return null;
		}
	}

	private LTDescr TweenMoveXY(Vector3 position, float time)
	{
		// Z is left alone so the camera keeps its depth. A single move descriptor is returned, so an
		// ease the caller sets applies to both X and Y.
		return LeanTween.move(m_MoveTrans.gameObject, new Vector3(position.x, position.y, m_MoveTrans.position.z), time);
	}

	private LTDescr TweenMoveTargetXY(Transform target, float time)
	{
		return TweenMoveXY(target.transform.position, time);
	}

	private LTDescr TweenSize(float size, float time)
	{
		return LeanTween.value(base.gameObject, m_Cam.orthographicSize, size, time).setOnUpdate(delegate (float val)
		{
			m_Cam.orthographicSize = val;
		});
	}

	/// <summary>
	/// 摄像机震动
	/// </summary>
	public  Coroutine CamShake()
	{
		return StartCoroutine(CamShakeRoutine());
	}
	private  IEnumerator CamShakeRoutine()
	{
		GameShakeInstance ins = m_CamShaker.ShakeOnce(1, 10, 0.5f, 0.1f, new Vector3(100, 100, 0),Vector3.zero);
		// The coroutine finishes once this single shake instance stops running.
		while (ins.IsRunning())
		{
			yield return null;
		}
	}

	void LateUpdate()
	{
		if (m_FollowTarget != null && m_MoveTrans != null)
		{
			// The pivot's own Z is kept. Running in LateUpdate means the target's movement from
			// this frame's Update is already applied.
			Vector3 pos = Vector3Pool.Get(m_FollowTarget.position.x, m_FollowTarget.position.y, m_MoveTrans.position.z);
			m_MoveTrans.position = pos;
		}
	}
}
