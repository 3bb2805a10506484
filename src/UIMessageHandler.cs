/*
 * Shows a message label that fades in through its TweenAlpha, then destroys its own object shortly
 * after the tween ends.
 */
using UnityEngine;

public class UIMessageHandler : MonoBehaviour {
	private UILabel _text;

	public void SetMessage(string message)
	{
		_text.text = message;
	}

	protected void OnEnable()
	{
		GameObject go = transform.gameObject;
		_text = go.GetComponentInChildren<UILabel>();
		TweenAlpha alpha = go.GetComponentInChildren<TweenAlpha>();
		alpha.PlayForward();
		Destroy(go, alpha.duration + 0.1f);
	}
}
