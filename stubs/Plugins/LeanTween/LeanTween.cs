// Stand-in for LeanTween (Dented Pixel's tween library): the static calls the game makes. Tweens
// really move their values over game time: a hidden "~LeanTween" object carries this component,
// whose Update advances every tween by Time.deltaTime (Time.unscaledDeltaTime when a tween ignores
// the time scale). A tween ends when its time is spent or its object is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only ten of LeanTween's easing types exist here, unlike the library, whose enum also has others
/// such as easeInQuad and punch; Ease treats any type it has no case for as linear.
/// </summary>
public enum LeanTweenType
{
	linear,
	easeOutSine,
	easeInQuart,
	easeOutQuart,
	easeInExpo,
	easeOutExpo,
	easeInCirc,
	easeOutCirc,
	easeOutBack,
	easeInOutElastic
}

public class LeanTween : MonoBehaviour
{
	/// <summary>
	/// The tweens sit in a list that grows as needed, unlike LeanTween, which keeps them in a fixed
	/// pool sized when it starts up (400 by default).
	/// </summary>
	static readonly List<LTDescr> _tweens = new List<LTDescr>();
	static int _nextId;
	static LeanTween _inst;

	// The hidden object whose Update drives the tweens, made with the first tween.
	static GameObject Driver()
	{
		if (_inst == null)
		{
			var go = new GameObject("~LeanTween");
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(go);
			_inst = go.AddComponent<LeanTween>();
		}
		return _inst.gameObject;
	}

	static LTDescr Push(GameObject target, float time, Action begin, Action<float> apply)
	{
		if (target == null)
			return null;
		Driver();
		// Ids come from one rising counter here, unlike LeanTween, whose uniqueId packs a pool
		// slot and a counter together, so the numbers differ from the library's, though each still
		// names a single tween.
		var d = new LTDescr { uniqueId = ++_nextId, _target = target, _time = time, _begin = begin, _apply = apply };
		_tweens.Add(d);
		// A tween of no duration takes its end value at once and ends on the next frame.
		if (time <= 0f)
		{
			d.Begin();
			d.Apply(1f);
		}
		return d;
	}

	void Update()
	{
		foreach (LTDescr d in _tweens.ToArray())
		{
			if (!_tweens.Contains(d))
				continue;
			if (d._target == null)
			{
				_tweens.Remove(d);
				continue;
			}
			float dt = d._ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			if (d._delay > 0f)
			{
				d._delay -= dt;
				continue;
			}
			if (!d._started)
				d.Begin();
			d._passed += dt;
			float ratio = d._time <= 0f ? 1f : Mathf.Clamp01(d._passed / d._time);
			d.Apply(ratio);
			if (ratio >= 1f && _tweens.Remove(d))
				d.Complete();
		}
	}

	void OnDestroy()
	{
		if (_inst == this)
		{
			_tweens.Clear();
			_inst = null;
		}
	}

	public static bool isTweening(int uniqueId)
	{
		return _tweens.Exists(d => d.uniqueId == uniqueId);
	}

	public static void cancel(int uniqueId)
	{
		_tweens.RemoveAll(d => d.uniqueId == uniqueId);
	}

	public static void cancel(GameObject gameObject)
	{
		_tweens.RemoveAll(d => d._target == (object)gameObject);
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return delayedCall(Driver(), delayTime, callback);
	}

	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		return Push(gameObject, delayTime, null, null).setOnComplete(callback);
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		LTDescr d = null;
		d = Push(gameObject, time, null, r => d.OnValue(from + (to - from) * r));
		return d;
	}

	public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
	{
		LTDescr d = null;
		d = Push(gameObject, time, null, r => d.OnValue(from + (to - from) * r));
		return d;
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Push(gameObject, time, () => from = t.position, r => t.position = from + (to - from) * r);
	}

	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		Vector3 from = Vector3.zero;
		return Push(rectTrans.gameObject, time, () => from = rectTrans.anchoredPosition3D, r => rectTrans.anchoredPosition3D = from + (to - from) * r);
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Push(gameObject, time, () => from = t.localPosition, r => t.localPosition = from + (to - from) * r);
	}

	public static LTDescr moveX(GameObject gameObject, float to, float time) { return MoveAxis(gameObject, 0, false, to, time); }

	public static LTDescr moveY(GameObject gameObject, float to, float time) { return MoveAxis(gameObject, 1, false, to, time); }

	public static LTDescr moveZ(GameObject gameObject, float to, float time) { return MoveAxis(gameObject, 2, false, to, time); }

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return MoveAxis(gameObject, 0, true, to, time); }

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return MoveAxis(gameObject, 1, true, to, time); }

	static LTDescr MoveAxis(GameObject gameObject, int axis, bool local, float to, float time)
	{
		Transform t = gameObject.transform;
		float from = 0f;
		return Push(gameObject, time,
			() => from = (local ? t.localPosition : t.position)[axis],
			r =>
			{
				Vector3 p = local ? t.localPosition : t.position;
				p[axis] = from + (to - from) * r;
				if (local) t.localPosition = p; else t.position = p;
			});
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Push(gameObject, time, () => from = t.localScale, r => t.localScale = from + (to - from) * r);
	}

	public static LTDescr scaleY(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		float from = 0f;
		return Push(gameObject, time, () => from = t.localScale.y, r => { Vector3 s = t.localScale; s.y = from + (to - from) * r; t.localScale = s; });
	}

	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		float from = 0f;
		return Push(gameObject, time, () => from = GetColor(gameObject).a, r => SetColor(gameObject.transform, null, from + (to - from) * r));
	}

	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		return alpha(rectTrans.gameObject, to, time);
	}

	public static LTDescr color(GameObject gameObject, Color to, float time)
	{
		Color from = Color.white;
		return Push(gameObject, time, () => from = GetColor(gameObject), r => SetColor(gameObject.transform, from + (to - from) * r, 0f));
	}

	// The colour an alpha or colour tween starts from: the first CanvasGroup (alpha only), UI
	// Graphic, SpriteRenderer or renderer material on the object, else on its children.
	static Color GetColor(GameObject go)
	{
		foreach (Component c in go.GetComponentsInChildren<Component>(true))
		{
			if (c is CanvasGroup g)
				return new Color(1f, 1f, 1f, g.alpha);
			if (c is UnityEngine.UI.Graphic gr)
				return gr.color;
			if (c is SpriteRenderer sr)
				return sr.color;
			if (c is Renderer rd && rd.material != null)
				return rd.material.color;
		}
		return Color.white;
	}

	// Writes a colour (or, when color is null, only an alpha) down the tree. A CanvasGroup takes the
	// alpha for everything below it.
	static void SetColor(Transform t, Color? color, float alpha)
	{
		CanvasGroup group = t.GetComponent<CanvasGroup>();
		if (group != null && color == null)
		{
			group.alpha = alpha;
			return;
		}
		foreach (Component c in t.GetComponents<Component>())
		{
			if (c is UnityEngine.UI.Graphic gr)
				gr.color = Tint(gr.color, color, alpha);
			else if (c is SpriteRenderer sr)
				sr.color = Tint(sr.color, color, alpha);
			else if (c is Renderer rd && rd.material != null)
				rd.material.color = Tint(rd.material.color, color, alpha);
		}
		foreach (Transform child in t)
			SetColor(child, color, alpha);
	}

	static Color Tint(Color old, Color? color, float alpha)
	{
		if (color != null)
			return color.Value;
		old.a = alpha;
		return old;
	}

	// ---- easing curves (Robert Penner's equations, as LeanTween uses them), ratio 0..1 -> 0..1 ----

	internal static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
		case LeanTweenType.easeOutSine:
			return Mathf.Sin(t * Mathf.PI * 0.5f);
		case LeanTweenType.easeInQuart:
			return t * t * t * t;
		case LeanTweenType.easeOutQuart:
			t -= 1f;
			return 1f - t * t * t * t;
		case LeanTweenType.easeInExpo:
			return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
		case LeanTweenType.easeOutExpo:
			return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case LeanTweenType.easeInCirc:
			return 1f - Mathf.Sqrt(1f - t * t);
		case LeanTweenType.easeOutCirc:
			t -= 1f;
			return Mathf.Sqrt(1f - t * t);
		case LeanTweenType.easeOutBack:
			const float s = 1.70158f;
			t -= 1f;
			return t * t * ((s + 1f) * t + s) + 1f;
		case LeanTweenType.easeInOutElastic:
			return EaseInOutElastic(t);
		default:
			return t;
		}
	}

	static float EaseInOutElastic(float t)
	{
		const float p = 0.3f, s = p / 4f;
		if (t <= 0f)
			return 0f;
		if (t >= 1f)
			return 1f;
		t = t * 2f - 1f;
		if (t < 0f)
			return -0.5f * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / p);
		return 1f + 0.5f * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / p);
	}

	internal static float EaseInOutQuint(float t)
	{
		t *= 2f;
		if (t < 1f)
			return 0.5f * t * t * t * t * t;
		t -= 2f;
		return 0.5f * (t * t * t * t * t + 2f);
	}

	// LeanTween's punch curve: out to the target and back, settling where the tween began.
	static readonly float[] PunchKeys = { 0f, 0f, 0.112586f, 0.9976035f, 0.3120486f, -0.1720615f, 0.4316337f, 0.07030682f,
		0.5524869f, -0.03141804f, 0.6549395f, 0.003909959f, 0.770987f, -0.009817753f, 0.8838775f, 0.001939224f, 1f, 0f };

	/// <summary>
	/// Reads the punch curve as straight lines between its keys, unlike LeanTween, which evaluates
	/// those keys as a smooth AnimationCurve, so values between keys come out slightly different.
	/// </summary>
	internal static float Punch(float t)
	{
		for (int i = 2; i < PunchKeys.Length; i += 2)
		{
			if (t > PunchKeys[i])
				continue;
			float t0 = PunchKeys[i - 2], v0 = PunchKeys[i - 1];
			return v0 + (PunchKeys[i + 1] - v0) * (t - t0) / (PunchKeys[i] - t0);
		}
		return 0f;
	}
}
