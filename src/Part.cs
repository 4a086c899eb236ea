/*
 * Serializable record of one parsed map part: slot, coordinates, name and source span.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Part
{
    public int Index;
    public float X;
    public float Y;
    public string Name;
    public int StringPos;
    public int Length;
    public bool IsPositive = true;
}
