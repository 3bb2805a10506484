/*
 * Gathers every LevelMarker in the scene on Awake, orders them by Step, and moves a selected index
 * through them. The index wraps at both ends or can jump to the marker nearest the player. Each
 * Get method updates SelectedIndex before returning GetCurrent.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class LevelMarkerManager : MonoBehaviour {
    private List<LevelMarker> _markers;

    public int SelectedIndex { get; private set; }

    public LevelMarker GetFirst()
    {
        SelectedIndex = 0;
        return GetCurrent();
    }

    public LevelMarker GetLast()
    {
        SelectedIndex = _markers.Count - 1;
        return GetCurrent();
    }

    public LevelMarker GetNext()
    {// Set Selected index to the first
        // Past the end it wraps to the first marker; with three markers, index 2 goes to 0.
        if (SelectedIndex + 1 >= _markers.Count)
        {
            return GetFirst();
        }

        SelectedIndex++;
        return GetCurrent();
    }

    public LevelMarker GetPrevious()
    {
        // Before the start it wraps to the last marker, so from index 0 this selects Count - 1.
        if (SelectedIndex - 1 < 0)
        {
            return GetLast();
        }

        SelectedIndex--;
        return GetCurrent();
    }

    public LevelMarker Get(int index)
    {
        SelectedIndex = index;
        return GetCurrent();
    }

    public LevelMarker GetCurrent()
    {
        return _markers[SelectedIndex];
    }

    public void SortMarkers()
    {// Reset isFirst and isLast properties
        // Drops destroyed markers first so sorting and flagging never touch a null entry.
        RemoveEmpty();

        // Old flags are cleared before sorting so only the new ends stay flagged.
        var lastMarker = _markers.FindAll(lm => lm.IsLast).ToArray();
        var firstMarker = _markers.FindAll(lm => lm.IsFirst).ToArray();
        
        foreach (LevelMarker marker in lastMarker)
        {
            marker._isLast = false;
        }

        foreach (LevelMarker marker in firstMarker)
        {
            marker._isFirst = false;
        }

        // Sort the level markers List
        _markers.Sort(delegate(LevelMarker x, LevelMarker y)
        {// Sort list easily by Step
            return x.Step.CompareTo(y.Step);
        });

        // Set Sorted markers isFirst
        if (_markers.Count > 0)
        {
            // With a single marker, that marker is both first and last.
            _markers[0]._isFirst = true;
            _markers[_markers.Count - 1]._isLast = true;
        }
    }

    public LevelMarker GetClosestToPlayer()
    {
        float closestMarkerDistance = float.MaxValue;

        // Keeps the earliest marker with the smallest distance; with no markers SelectedIndex
        // stays unchanged.
        for (int i = 0; i < _markers.Count; i++)
        {
            if (_markers[i].PlayerDistance < closestMarkerDistance){
                SelectedIndex = i;
                closestMarkerDistance = _markers[i].PlayerDistance;
            }
        }

        return GetCurrent();
    }

    private void RemoveEmpty()
    {
        // Remove unused or deleted game objects
        _markers.RemoveAll(lm => lm == null);
    }

    protected void Awake() {
        _markers = new List<LevelMarker>(FindObjectsOfType<LevelMarker>());

        // When game starts sort the list
        SortMarkers();
    }
}
