using System;
using UnityEngine;

/// <summary>
/// Feeds onValue from range.x to range.y over duration seconds (shaped by curve when one is given),
/// then raises onFinish and removes itself. Destroying it stops the tween.
/// </summary>
public class TweenAction : MonoBehaviour
{
    public Action onFinish = () => { };
    private Action<float> onValue;
    private Vector2 range;
    private float duration;
    private AnimationCurve curve;
    private float elapsed;

    public static TweenAction addTweenAction(GameObject gameObject, Action<float> onValue, Vector2 range, float duration, AnimationCurve curve = null)
    {
        TweenAction action = gameObject.AddComponent<TweenAction>();
        action.onValue = onValue;
        action.range = range;
        action.duration = duration;
        action.curve = curve;
        return action;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
        float shaped = curve != null ? curve.Evaluate(t) : t;
        onValue(range.x + (range.y - range.x) * shaped);
        if (t >= 1)
        {
            onFinish();
            Destroy(this);
            enabled = false;
        }
    }
}
