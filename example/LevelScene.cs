// The objects a level's scene would hold. Scenes are not written: when GameType loads a level,
// the host calls Build with the scene's name and these objects are made in its place.
using System.Collections.Generic;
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
    /// A spawnpoint with the scene's wave configurations of the given sets, where their assets exist.
    /// </summary>
    static void AddSpawnpoint<T>(string name, Vector3 position, string team, string sceneName, params string[] sets) where T : Spawnpoint
    {
        GameObject spawn = Place(name, position);
        spawn.SetActive(false);
        Spawnpoint spawnpoint = spawn.AddComponent<T>();
        spawnpoint.team = (Team)Resources.Load(team);
        spawnpoint.waveDefinitions = new List<Spawnpoint.WaveConfiguration>();
        foreach (string waves in sets)
        {
            ModePairList modes = (ModePairList)Resources.Load(sceneName + waves + "Modes");
            if (modes != null)
                spawnpoint.waveDefinitions.Add(new Spawnpoint.WaveConfiguration { modes = modes, waves = (WaveCollection)Resources.Load(sceneName + waves + "Waves") });
        }
        spawn.SetActive(true);
    }

    /// <summary>
    /// One open field: raiders come in from the west, seek the goal in the middle and leave by
    /// the exit in the south-west; the recruits wait in the north, out of the raiders' sight, with
    /// crates to gather on either side and a waypoint to the east; in a DEFEND_PEOPLE game runners
    /// break out near the exit; the jar, which only a DEFEND_ITEM game puts at stake, stands by the
    /// goal. The camera is held to the field. Build sites, a command site and a dropship rally point
    /// stand by the raiders' way; the sites and crate spawners that the tutorials look up carry
    /// their names, each level names its tutorial, and a DEFEND_PEOPLE game shows the cover-fire
    /// hints. The scenery carries the graphics settings and the objects they act on; level02
    /// suggests an upgrade.
    /// </summary>
    public static void Build(string sceneName)
    {
        GameObject ground = Place("Ground", new Vector3(0, -1, 0), layer: Layers.PATH);
        ground.AddComponent<BoxCollider>().size = new Vector3(240, 2, 240);

        GameObject pathfinder = new GameObject("A*");
        pathfinder.SetActive(false);
        AstarPath astar = pathfinder.AddComponent<AstarPath>();
        astar.width = 60;
        astar.depth = 60;
        astar.nodeSize = 4;
        astar.groundMask = Layers.MASK_TERRAIN | Layers.MASK_PATH;
        pathfinder.SetActive(true);

        GameObject state = new GameObject("GameState");
        GameState gameState = state.AddComponent<GameState>();
        gameState.playerTeam = (Team)Resources.Load("HumanTeam");
        gameState.savedObjectPrefabs = (ObjectReferenceList)Resources.Load("SavedObjectPrefabs");
        gameState.tutorialPrefab = new Dictionary<string, string> { { "level01", "TutorialLevel01" }, { "level02", "TutorialLevel14" }, { "level03", "TutorialLevel15" } }.GetValueOrDefault(sceneName);
        gameState.LevelIsPodTutorial = sceneName == "level02";
        gameState.startingResources = 100;
        gameState.firstWaveDelay = 2;
        gameState.waveInterval = 3;

        Spawn("CameraRig", "CameraRig");
        Spawn("LevelScenery", "Scenery");
        Spawn("HUD", "HUD");
        state.AddComponent<AICivilianCoordinator>();

        Spawn("Goal", "Goal");
        Spawn("Exit", "Exit").transform.position = new Vector3(-80, 0, -60);
        Spawn("Waypoint", "Waypoint").transform.position = new Vector3(60, 0, 60);
        Dictionary<string, Vector3> sites = new Dictionary<string, Vector3> {
            { "BuildSite1", new Vector3(-50, 0, 16) }, { "BuildSite2", new Vector3(-30, 0, -16) }, { "tr3_buildsite26", new Vector3(16, 0, 16) },
            { "BuildSite4", new Vector3(-10, 0, -40) }, { "tr3_buildsite47", new Vector3(-60, 0, -30) }, { "tr3_buildsite60", new Vector3(30, 0, -20) } };
        foreach (KeyValuePair<string, Vector3> site in sites) Spawn("BuildSite", site.Key).transform.position = site.Value;
        Spawn("CommandSite", "CommandSite").transform.position = new Vector3(24, 0, 48);
        Place("DropshipRally", new Vector3(-20, 0, 30));
        if (GameType.Instance.Mode == GameType.MODE.DEFEND_PEOPLE)
        {
            ShowCoverFireHints hints = Place("CoverFireHints", Vector3.zero).AddComponent<ShowCoverFireHints>();
            hints.hintInitialDelay = 1;
            hints.hintRetryDelay = 1;
            hints.runnerHint = "CoverRunner";
            hints.doorHint = "CoverDoor";
            hints.hintTemplate = (GameObject)Resources.Load("ObjectivesWidget");
        }

        AddSpawnpoint<Spawnpoint>("Spawnpoint", new Vector3(-100, 0, 0), "RaiderTeam", sceneName, "", "Skull");
        AddSpawnpoint<CivilianSpawnpoint>("RunnerSpawnpoint", new Vector3(-55, 0, -85), "HumanTeam", sceneName, "Runner");

        GameObject jarSpot = Place("JarSpawner", new Vector3(5, 0, 5));
        ResourceSpawner jarSpawner = jarSpot.AddComponent<ResourceSpawner>();
        jarSpawner.type = (ResourceCollectableDefinition)Resources.Load("TheJar_Collectable");
        jarSpawner.spawnLocation = jarSpot.transform;

        foreach (Vector3 spot in new[] { new Vector3(20, 0, 90), new Vector3(30, 0, 90) })
            Place("CivilianSpot", spot).AddComponent<SpawnCharacter>().prefabToSpawn = "civilian1_male";
        foreach (KeyValuePair<string, Vector3> field in new Dictionary<string, Vector3> { { "tr3_resourcespawn_auto41", new Vector3(40, 0, 60) }, { "tr3_resourcespawn_auto98", new Vector3(-30, 0, 70) } })
        {
            GameObject crates = Place(field.Key, field.Value);
            ResourceSpawner spawner = crates.AddComponent<ResourceSpawner>();
            spawner.type = (ResourceCollectableDefinition)Resources.Load("ResourceCrate_Generic");
            spawner.spawnLocation = crates.transform;
        }

        if (sceneName == "level02")
        {
            IngameUpgradeSuggestion suggestion = Place("UpgradeSuggestion", Vector3.zero).AddComponent<IngameUpgradeSuggestion>();
            suggestion.upgradeKey = "range";
            suggestion.description = "Longer range keeps the raiders off the refinery";
        }
    }
}
