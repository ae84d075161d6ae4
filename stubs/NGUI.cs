// Stand-in for NGUI's tweens, which can't be had here: only the members that this project calls.
// A tween moves or scales its object from `from` to `to` over `duration` as the engine runs frames,
// then sends callWhenFinished to eventReceiver.
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	public Method method;
	public float duration = 1;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float start = -1;
	bool forward;

	public void Play(bool forward) {
		this.forward = forward;
		start = Time.time;
	}

	/// <summary>Stops the tween; the next Play starts it from the beginning.</summary>
	public void Reset() {
		start = -1;
	}

	public void Update() {
		if (start < 0) return;
		float f = Mathf.Min((Time.time - start) / duration, 1);
		float e = method == Method.EaseIn ? f * f : method == Method.EaseOut ? f * (2 - f) : method == Method.EaseInOut ? f * f * (3 - 2 * f) : f;
		Sample(forward ? e : 1 - e);
		if (f < 1) return;
		start = -1;
		if (eventReceiver != null) eventReceiver.SendMessage(callWhenFinished);
	}

	protected abstract void Sample(float factor);
}

public class TweenPosition : UITweener {
	public Vector3 from, to;
	protected override void Sample(float factor) => transform.localPosition = Vector3.Lerp(from, to, factor);
}

public class TweenScale : UITweener {
	public Vector3 from, to;
	protected override void Sample(float factor) => transform.localScale = Vector3.Lerp(from, to, factor);
}
