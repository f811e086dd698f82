/*
 * Stores a list of duration and mode pairs as a ScriptableObject asset.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[Serializable]
public class DurationModePair
{
    public GameType.DURATION duration;
    public GameType.MODE     mode;
}

public class ModePairList : ScriptableObject
{
    public List<DurationModePair> list;
}
