/*
 * Holds inspector-assigned transforms for the mission menu, identity and poll layouts.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionPrefabs
{
    public Transform Menu;
    public Transform Identity;
    public Transform Poll;
}
