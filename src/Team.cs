/*
 * Serializable team settings (name, race, layer masks for own and opposing ground and air units,
 * and opponent teams), stored in a Team asset.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TeamDefinition
{
    public enum RACE {
        Human,
        Raider,
    }

    public string name;
    public RACE race;
    public LayerMask layerMaskGroundUnits;
    public LayerMask layerMaskAirUnits;
    public LayerMask layerMaskOpponentGroundUnits;
    public LayerMask layerMaskOpponentAirUnits;

    public List<Team> opponents;
}

public class Team : ScriptableObject
{
    public TeamDefinition teamDefinition;
}
