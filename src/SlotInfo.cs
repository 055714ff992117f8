/*
 * Read-only value holders describing one sphere slot: FenlanoSphereVisualInfo carries part levels,
 * FenlanoSpherePhysicalInfo carries speed and handling figures, and SlotInfoVO bundles both with
 * the sphere name and its FenlanoSphereData. All properties have private setters, so their values
 * are set only through the constructors.
 */
using UnityEngine;
using Fenlano;
using System;

public class FenlanoSphereVisualInfo
{
    public FenlanoSphereVisualInfo(int tireLevel, int bodyLevel, int coreLevel)
    {
        this.tireLevel = tireLevel;
        this.bodyLevel = bodyLevel;
        this.coreLevel = coreLevel;
    }

    public int tireLevel { get; private set; }
    public int bodyLevel { get; private set; }
    public int coreLevel { get; private set; }
}

public class FenlanoSpherePhysicalInfo
{
    public FenlanoSpherePhysicalInfo(float maxTopSpeed, float topSpeed, float handling)
    {
        // Values are stored as passed, with no range check of topSpeed against maxTopSpeed.
        this.maxTopSpeed = maxTopSpeed;
        this.topSpeed = topSpeed;
        this.handling = handling;
    }

    public float maxTopSpeed { get; private set; }
    public float topSpeed { get; private set; }
    public float handling { get; private set; }
}

public class SlotInfoVO
{
    /// <summary>
    /// Stores the FenlanoSphereData reference as given, so later changes to that object show through
    /// this slot info.
    /// </summary>
    public SlotInfoVO(string sphereName, FenlanoSphereData sphereData, FenlanoSphereVisualInfo visualInfo, FenlanoSpherePhysicalInfo physicalInfo)
    {
        this.sphereName = sphereName;
        this.sphereData = sphereData;
        this.visualInfo = visualInfo;
        this.physicalInfo = physicalInfo;
    }

    public FenlanoSphereData sphereData { get; private set; }
    public FenlanoSphereVisualInfo visualInfo { get; private set; }
    public FenlanoSpherePhysicalInfo physicalInfo { get; private set; }
    public String sphereName { get; private set; }
}
