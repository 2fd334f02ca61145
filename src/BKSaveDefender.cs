/*
 * ScriptableObject holding a defender entry's code and selected flag.
 */
using UnityEngine;

public class BKSaveDefender : ScriptableObject
{
    public int _code;
    public bool _selected;
}
