/*
 * Appends each log line to the UI manager's log text, which is found once in Awake.
 */
using UnityEngine;

public class BKLog : MonoBehaviour
{
    private BKUIManager _uiManager;

    private void Awake()
    {
        _uiManager = FindObjectOfType<BKUIManager>();
    }

    public void AddLog(string log_)
    {
        _uiManager._logText.text += log_ + "\n";
    }
}
