/*
 * Has Madu say its lines one after another when the level starts. Each ChatStep is one line and
 * how long it stays up; MaduChat shows it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class MaduStartChatSequence : MonoBehaviour
{
	[Serializable]
	public class ChatStep
	{
		public string _text;
		public float _duration = 3;
	}

	public List<ChatStep> _chatSteps = new List<ChatStep>();

	protected IEnumerator Start()
	{
		foreach (ChatStep step in _chatSteps)
		{
			GameManager.Instance.MaduChat.MaduSay(step);
			yield return new WaitForSeconds(step._duration);
		}
	}
}
