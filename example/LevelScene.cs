// The objects a level's scene would hold. Scenes are not written: when GameType loads a level,
// the host calls Build with the scene's name and these objects are made in its place.
using UnityEngine;

public static class LevelScene
{
    static GameObject Place(string name, Vector3 position, string tag = "Untagged", int layer = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.tag = tag;
        go.layer = layer;
        return go;
    }

    internal static GameObject Spawn(string prefab, string name)
    {
        GameObject go = (GameObject)Object.Instantiate(Resources.Load(prefab));
        go.name = name;
        return go;
    }

    /// <summary>
    /// One open field: raiders come in from the west, seek the goal in the middle and leave by
    /// the exit in the south-west; a civilian waits in the north, out of the raiders' sight, and
    /// the jar, which only a DEFEND_ITEM game puts at stake, stands by the goal. The scenery carries
    /// the graphics settings and the objects they act on; level02 suggests an upgrade.
    /// </summary>
    public static void Build(string sceneName)
    {
        GameObject ground = Place("Ground", new Vector3(0, -1, 0), layer: Layers.TERRAIN);
        ground.AddComponent<BoxCollider>().size = new Vector3(240, 2, 240);

        GameObject pathfinder = new GameObject("A*");
        pathfinder.SetActive(false);
        AstarPath astar = pathfinder.AddComponent<AstarPath>();
        astar.width = 60;
        astar.depth = 60;
        astar.nodeSize = 4;
        astar.groundMask = Layers.MASK_TERRAIN;
        pathfinder.SetActive(true);

        GameObject state = new GameObject("GameState");
        GameState gameState = state.AddComponent<GameState>();
        gameState.playerTeam = (Team)Resources.Load("HumanTeam");
        gameState.savedObjectPrefabs = (ObjectReferenceList)Resources.Load("SavedObjectPrefabs");
        gameState.firstWaveDelay = 2;
        gameState.waveInterval = 3;

        Spawn("CameraRig", "CameraRig");
        Spawn("LevelScenery", "Scenery");
        Spawn("HUD", "HUD");

        Place("Goal", new Vector3(0, 0, 0), "Goal").AddComponent<Goal>();
        Place("Exit", new Vector3(-80, 0, -60), "Exit").AddComponent<Exit>();

        GameObject spawn = Place("Spawnpoint", new Vector3(-100, 0, 0));
        spawn.SetActive(false);
        Spawnpoint spawnpoint = spawn.AddComponent<Spawnpoint>();
        spawnpoint.team = (Team)Resources.Load("RaiderTeam");
        spawnpoint.waveDefinitions = new System.Collections.Generic.List<Spawnpoint.WaveConfiguration>();
        foreach (string waves in new[] { "", "Skull" })
        {
            ModePairList modes = (ModePairList)Resources.Load(sceneName + waves + "Modes");
            if (modes != null)
                spawnpoint.waveDefinitions.Add(new Spawnpoint.WaveConfiguration { modes = modes, waves = (WaveCollection)Resources.Load(sceneName + waves + "Waves") });
        }
        spawn.SetActive(true);

        GameObject jarSpot = Place("JarSpawner", new Vector3(5, 0, 5));
        ResourceSpawner jarSpawner = jarSpot.AddComponent<ResourceSpawner>();
        jarSpawner.type = (ResourceCollectableDefinition)Resources.Load("TheJar_Collectable");
        jarSpawner.spawnLocation = jarSpot.transform;

        Place("CivilianSpot", new Vector3(20, 0, 90)).AddComponent<SpawnCharacter>().prefabToSpawn = "civilian1_male";

        if (sceneName == "level02")
        {
            IngameUpgradeSuggestion suggestion = Place("UpgradeSuggestion", Vector3.zero).AddComponent<IngameUpgradeSuggestion>();
            suggestion.upgradeKey = "range";
            suggestion.description = "Longer range keeps the raiders off the refinery";
        }
    }
}
