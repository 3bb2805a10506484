/*
 * At Start, toggles its GameObject off and on, rerunning OnDisable and OnEnable.
 */
using UnityEngine;

public class ReEnable : MonoBehaviour 
{
    protected void Start() 
    {
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
}
