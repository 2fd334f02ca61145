/*
 * ScriptableObject holding an item entry's code, count and selected flag.
 */
using UnityEngine;

public class BKSaveItem : ScriptableObject
{
    public int _code;
    public int _count;
    public bool _selected;
}
