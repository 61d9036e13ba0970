/*
 * A serializable track record that pairs a name, tour and track number with a vehicle mode and a
 * mission type.
 */
using UnityEngine;
using System;

public enum Tour { One, Two, Three, Four }
public enum VehicleMode { Land, Water, Air }

[Serializable]
public struct Track
{
    public string name;
    public int tour;
    public int trackNumber;
    public VehicleMode mode;
    public MissionType missionType;
}
