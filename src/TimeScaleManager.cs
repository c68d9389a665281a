using System.Collections.Generic;
using UnityEngine;
using Alvedex;

/// <summary>
/// TimeScaleManager is a singleton that manages the time scale of the game.
/// The TimeScaleManager uses a mutex system to apply time scaling.
/// Using this mutex system, each system within the game can manage its own time scales without overwriting each other.
/// Only the active mutex time scale will be applied.
/// There are no active mutex(s) time scales left, the time scale is set to 1.
/// </summary>
public class TimeScaleManager : MonoBehaviourSingleton<TimeScaleManager> {
    //
    // private
    //
    private List<string> m_gameMutexIds;
    /// <summary>
    /// Kept parallel to m_gameMutexIds: index i of both lists describes the same entry, so every
    /// add and remove must touch both at the same index.
    /// </summary>
    private List<float> m_gameMutexScales;

    public string activeGameMutex { get; private set; }

	//
    // mono behaviour
    //
    void Awake() {
        DontDestroyOnLoad(gameObject);

        // Lists must exist before any Add/Remove call, since the public methods dereference them
        // without null checks.
        Reset();
	}
    
    void Reset() {
        m_gameMutexIds = new List<string>();
        m_gameMutexScales = new List<float>();
        activeGameMutex = null;
    }
    
    //
    // public
    //
    
    // reset all game time scales and revert back to normal speed.
    public void ResetAllGameTimeScales() {
        _debug("Resetting all game time scales!");
    
        // Reset only clears bookkeeping; Time.timeScale is restored separately on the next line.
        Reset();
        
        Time.timeScale = 1.0f;
    }
    
    // check for active game time scale(s).
    public bool HasGameTimeScale(string id) {
        return m_gameMutexIds.Contains(id);
    }

    // add a game time scale.
    public bool AddGameTimeScale(string id, float scale) {
        _debug("Adding game time scale: id - " + id + ", scale - " + scale);
    
        // Ids are unique; a duplicate is rejected without changing the current scale, so re-adding
        // an id cannot move it to the top.
        if (m_gameMutexIds.Contains(id)) {
            _debug("Error adding game time scale " + id + ": id is already registered.");
            return false;
        }
    
        m_gameMutexIds.Add(id);
        m_gameMutexScales.Add(scale);
        
        // The most recently added entry always wins, regardless of whether its scale is slower or
        // faster than the others.
        activeGameMutex = id;
        
        Time.timeScale = scale;
        
        return true;
    }
    
    // remove a game time scale.
    public bool RemoveGameTimeScale(string id) {
        _debug("Removing game time scale: id - " + id);
    
        if (!m_gameMutexIds.Contains(id)) {
            _debug("Error removing game time scale " + id + ": id is not registered.");
            return false;
        }
        
        var idx = m_gameMutexIds.IndexOf(id);
        m_gameMutexIds.RemoveAt(idx);
        m_gameMutexScales.RemoveAt(idx);
        
        // Removing the top entry falls back to the previous one; removing an older entry leaves
        // the top one in force. E.g. add "a"=0.5, add "b"=0.1, remove "a" keeps 0.1.
        if (m_gameMutexIds.Count > 0) {
            activeGameMutex = m_gameMutexIds[m_gameMutexIds.Count - 1];
            Time.timeScale = m_gameMutexScales[m_gameMutexScales.Count - 1];
        } else {
            activeGameMutex = null;
            Time.timeScale = 1.0f;
        }
        
        return true;
    }
    
    //
    // private
    //
    private void _debug(string message) {
    }
}
