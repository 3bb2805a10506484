/*
 * Shows what Madu says in its speech bubble, each line for its duration. Silent while the
 * "ShowMaduChat" setting is off.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class MaduChat : MonoBehaviour
{
	public GameObject _chatBubble;
	public UILabel _chatLabel;

	/// <summary>
	/// Says one line; a new line replaces the one showing.
	/// </summary>
	public void MaduSay(MaduStartChatSequence.ChatStep step)
	{
		if (step == null || !DataManager.Instance.GameSettings.Get<bool>("ShowMaduChat", true))
		{
			return;
		}

		StopAllCoroutines();
		StartCoroutine(Say(step));
	}

	/// <summary>
	/// With the given chance in percent, says one of the quotes at random. A null or empty list says nothing.
	/// </summary>
	public void MaduSayRandomFromList(int percentChance, List<MaduStartChatSequence.ChatStep> quotes)
	{
		if (quotes == null || quotes.Count == 0 || Random.Range(0, 100) >= percentChance)
		{
			return;
		}

		MaduSay(quotes[Random.Range(0, quotes.Count)]);
	}

	private IEnumerator Say(MaduStartChatSequence.ChatStep step)
	{
		_chatLabel.text = step._text;
		_chatBubble.SetActive(true);
		yield return new WaitForSeconds(step._duration);
		_chatBubble.SetActive(false);
	}
}
