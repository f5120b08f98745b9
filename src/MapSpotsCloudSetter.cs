/*
 * Drifts a cloud across the map in an endless loop. It waits, slides linearly to the end point,
 * snaps back to the start with a new random scale and alpha, and repeats through the animation
 * callback and Invoke.
 */
using UnityEngine;

public class MapSpotsCloudSetter : MonoBehaviour
{
	[SerializeField]
	private UIView cloudView;

	[SerializeField]
	private float delayingTime;

	[SerializeField]
	private float movingTime;

	[SerializeField]
	private float startX;

	[SerializeField]
	private float startY;

	[SerializeField]
	private float endX;

	[SerializeField]
	private float endY;

	private void Start()
	{
		if (cloudView == null)
		{
			cloudView = base.gameObject.GetComponent<UIView>();
		}
		initCloudPos();
		cloudView.PerformEvent(delegate
		{
			moveCloudPos();
		}, delayingTime);
	}

	private void initCloudPos()
	{
		Vector3 localPosition = base.transform.localPosition;
		// The position is reset only when exactly at the end, so on first start the cloud begins
		// from its scene position.
		if (base.transform.localPosition.x == endX)
		{
			localPosition.x = startX;
		}
		if (base.transform.localPosition.y == endY)
		{
			// Random.Range with ints excludes the top value, giving -1, 0 or 1, which is a y
			// offset of -10, 0 or 10.
			int step = Random.Range(-1, 2);
			localPosition.y = startY + 10f * (float)step;
		}
		base.transform.localPosition = localPosition;
		randomCloud();
	}

	private void moveCloudPos()
	{
		// Time scales with the distance still to cover: movingTime 10, startX 0, endX 100 and x at
		// 50 gives 5 seconds.
		float movingTime = this.movingTime * (base.transform.localPosition.x - endX) / (startX - endX);
		int step = Random.Range(-1, 2);
		cloudView.ChangePositionAnimation(movingTime, endX, endY + 10f * (float)step, UIView.AnimationCurveOption.Linear, delegate
		{
			initCloudPos();
			Invoke("moveCloudPos", delayingTime);
		});
	}

	private void randomCloud()
	{
		int step = Random.Range(-1, 2);
		Vector3 localScale = base.transform.localScale;
		// A step of -1, 0 or 1 gives a scale of 1.2, 1 or 0.8.
		localScale.x = 1f - (float)step * 0.2f;
		localScale.y = 1f - (float)step * 0.2f;
		localScale.z = 1f - (float)step * 0.2f;
		base.transform.localScale = localScale;
		float alpha = Random.Range(0.6f, 1f);
		cloudView.alpha = alpha;
	}
}
