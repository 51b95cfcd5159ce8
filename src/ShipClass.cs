/*
 * Plain data describing one ship class: its role, type, class name, displacement, level, prefab
 * and possible names. The parameterised constructor fills every field except ID.
 */
using UnityEngine;

public class ShipClass {
    public int ID;
    public int Role;
    public string Type;
    public string Class;
    public int Displacement;
    public int Level = 1;
    public GameObject Prefab;
    public string[] Names;

    public ShipClass() { }
    public ShipClass( int aRole, string aType, string aClass, int aDisplacement, int aLevel, GameObject aPrefab, string[] aNames ) { 
        Role = aRole;
        Type = aType;
        Class = aClass;
        Displacement = aDisplacement;
        Level = aLevel;
        Names = aNames;
        Prefab = aPrefab;
    }
}
