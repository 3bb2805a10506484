/*
 * Sends three GET requests one second apart through an HTTP.Request coroutine, logging each status
 * or exception. The Restart button calls Start again, which starts another coroutine alongside any
 * that is still running.
 */
using UnityEngine;
using System.Collections;

public class KeepAliveExample : MonoBehaviour {

	void Start () {
		StartCoroutine(TestKeepAlive());
	}

	void OnGUI() {
		if(GUILayout.Button("Restart"))
			Start();
	}

	IEnumerator TestKeepAlive() {
		for(int i=0;i<3;i++) {
			HTTP.Request r = new HTTP.Request("GET", "http://google.com/");
			yield return r.Send();
			
			if(r.exception == null) {
				Debug.Log(r.response.status);
			} else {
				Debug.LogError(r.exception);
			}
			
			yield return new WaitForSeconds(1.0f);
		}
	}

}
