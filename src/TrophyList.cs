/*
 * Serializable trophy definition fields and a ScriptableObject asset holding the list that
 * Trophies loads as "TrophyList".
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TrophyDefinition
{
    public string key;
    public string name;
    public string toastText;
    public string title;
    public string description;
    public string imageURL;
    public bool isSecret;
    public bool isHidden;
}

public class TrophyList : ScriptableObject
{
    public List<TrophyDefinition> trophies;
}
