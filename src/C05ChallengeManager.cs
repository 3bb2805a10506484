/*
 * Runs a timed scarab-collecting challenge. On enable it starts a one-second countdown, hides
 * every scarab in the scene and respawns eight at random, and keeps changing the wheel to random
 * speeds. Each collected scarab raises the count and its label, shows and adds a two-second bonus,
 * and respawns another collected scarab. Traps call UpdateTime with their own values. When time
 * would drop to zero or below, it is set to 0, and GameOver hides all scarabs and loads the main
 * menu three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C05ChallengeManager : MonoBehaviour {
    public int _challengeTime = 30;
    public Rotate _wheel;
    public int _minSpeed = 5;
    public int _maxSpeed = 15;

    private static C05ChallengeManager _instance;
    private List<C05Scarab> _scarabs;
    /// <summary>
    /// Seconds added per collected scarab.
    /// </summary>
    private int _timeIncrease = 2;
    private C05TimeLeftUI _timerUI;
    private C05ScarabsCollected _scarabsCollectedUI;
    private int _scarabsCollected;
    private C04UIController _c04uiController;

    public static C05ChallengeManager Instance {
        get {
            if (_instance == null) {
                // Looks the manager up in the scene on first use and caches it.
                _instance = FindObjectOfType<C05ChallengeManager>();
            }

            return _instance;
        }
    }
    public int ScarabsCollected { get { return _scarabsCollected; } set { _scarabsCollected = value; } }
    public int RemainingTime { get { return _challengeTime; } }
    public C04UIController C04UIContoller {
        get {
            if(_c04uiController == null) {
                _c04uiController = FindObjectOfType<C04UIController>();
            }

            return _c04uiController;
        }
    } 



    private void InitializeGame() {
        foreach(C05Scarab scarab in _scarabs) {
            scarab.Disable();
        }

        // Each call respawns one collected (hidden) scarab, and Respawn clears its collected flag,
        // so the eight picks are distinct scarabs.
        for(int i = 0; i < 8; i++) {
            SpawnRandomScarab();
        }
    }

    private IEnumerator TimerCoroutine() {
        // Both this and RandomizeSpeed stop once the time reaches 0.
        while(_challengeTime > 0) {
            yield return new WaitForSeconds(1);
            UpdateTime(-1);
        }
    }

    private IEnumerator RandomizeSpeed() {
        while(_challengeTime > 0) {
            // The integer overload gives speeds from _minSpeed up to _maxSpeed-1.
            _wheel.ChangeSpeed(Random.Range(_minSpeed, _maxSpeed));
            // Waits a whole number of seconds between 0 and 24.
            yield return new WaitForSeconds(Random.Range(0, 25));
        }
    }

    public void UpdateTime(int time) {
        // With 1 second left and a -3 trap, the sum is -2, so time is set to 0 and GameOver starts
        // instead of going negative.
        if(_challengeTime + time <= 0) {
            _challengeTime = 0;
            StartCoroutine(GameOver());
        }
        else {
            _challengeTime += time;
        }

        _timerUI.UpdateTimeUI();
    }

    private IEnumerator GameOver() {
        foreach(C05Scarab scarab in _scarabs) {
            scarab.Disable();
        }

        yield return new WaitForSeconds(3f);

        GameManager.Instance.LevelSequence.LoadMainMenu();
    }

    public void ScarabCollected() {
        ScarabsCollected = ScarabsCollected + 1;
        _scarabsCollectedUI.UpdateLabelUI();
        C04UIContoller.ShowIncreaseTime(_timeIncrease);
        UpdateTime(_timeIncrease);

        SpawnRandomScarab();
    }

    private void SpawnRandomScarab() {
        // Draws random indices by recursion until it finds a scarab whose IsCollected is true.
        int random = Random.Range(0, _scarabs.Count);
        if(_scarabs[random].IsCollected == true) {
            _scarabs[random].Respawn();
        }
        else {
            SpawnRandomScarab();
        }
    }

    void Awake() {
        _timerUI = FindObjectOfType<C05TimeLeftUI>();
        _scarabsCollectedUI = FindObjectOfType<C05ScarabsCollected>();
        // The scarab list is filled once here from the scarabs found in the scene at Awake.
        _scarabs = new List<C05Scarab>(FindObjectsOfType<C05Scarab>());
    }

    void OnEnable() {
        // Awake has already found the UI and scarabs, so InitializeGame can hide and respawn them
        // here.
        StartCoroutine(TimerCoroutine());
        InitializeGame();
        StartCoroutine(RandomizeSpeed());
    }
}
