/*
 * Spawns waves of raiders from this point. Start picks the wave list whose duration and mode pair
 * matches the current GameType, then builds a Timeline for the current wave index. A Timeline
 * expands each wave element into time-sorted spawn events. Update advances the elapsed time by the
 * scaled timestep and spawns every event whose time has passed, keeping track of the next one with
 * a cursor. playWave starts a wave by its 1-based number and drives the alarm animation and
 * lights. Only timing and indices are saved, so a resumed wave continues only if Load sets wave
 * before Start rebuilds the timeline.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Spawnpoint : MonoBehaviour,IPersistent
{
    /// <summary>
    /// Searched in order; the first configuration with a pair matching the current duration and
    /// mode wins.
    /// </summary>
    public List<WaveConfiguration> waveDefinitions;
    public Team team;

    [System.Serializable]
    public class WaveConfiguration
    {
        public ModePairList modes;
        public WaveCollection waves;
    }

    public class Timeline
    {
        public List<TimelineEvent> timelineEvents;

        /// <summary>
        /// Each element becomes count events at time + i * timeDelta: time 5, count 3, timeDelta 2
        /// gives events at 5, 7 and 9. A null wave gives an empty list.
        /// </summary>
        public Timeline(Wave wave)
        {
            timelineEvents = new List<TimelineEvent>();

            if (null != wave)
            {
                foreach (WaveElement element in wave.waveDefinition)
                {
                    for (int i = 0; i < element.count; i++)
                    {
                        timelineEvents.Add(new TimelineEvent(element.time + (i * element.timeDelta), element.spawn, element.resourceOverride, element.stunsBeforeDeath,element.isNonCharacter));
                    }
                }
                // Sorting is required because Update walks the list with a cursor and stops at the
                // first event that is not yet due.
                timelineEvents.Sort(new TimelineComparer());
            }
        }

        public class TimelineComparer : IComparer<TimelineEvent>
        {
            public TimelineComparer()
            { }

            /// <summary>
            /// Orders by time ascending; if either entry is null it reports 1. List.Sort is not
            /// stable, so events with equal times may come out in any order.
            /// </summary>
            int IComparer<TimelineEvent>.Compare(TimelineEvent x, TimelineEvent y)
            {
                if (x == null || y == null)
                {
                    return 1;
                }
                else
                {
                    TimelineEvent px = (TimelineEvent)x;
                    TimelineEvent py = (TimelineEvent)y;
                    return px.time.CompareTo(py.time);
                }
            }
        } 

        public class TimelineEvent
        {
            public float time;
            public GameObject spawn;
            public ResourceCollectableDefinition resourceDefinitionOverride;
            public int stunsBeforeDeath;
            public bool isNonCharacter;

            public TimelineEvent(float _time, GameObject _spawn, ResourceCollectableDefinition _resourceDefinitionOverride, int _stunsBeforeDeath, bool _isNonCharacter)
            {
                time = _time;
                spawn = _spawn;
                resourceDefinitionOverride = _resourceDefinitionOverride;
                stunsBeforeDeath = _stunsBeforeDeath;
                isNonCharacter = _isNonCharacter;
            }
        }
    }

    /// <summary>
    /// Stays null when no configuration matches, and then no timeline is ever built.
    /// </summary>
    protected List<Wave> waveAssets = null;
    public Animation alarmIndicator;

    /// <summary>
    /// Time since the current wave started; events are due once it passes their time.
    /// </summary>
    protected float waveElapsedTime = 0f;
    protected bool isPlaying = false;
    /// <summary>
    /// Index of the next unspawned event in activeTimeline.
    /// </summary>
    protected int eventCursor = 0;
    protected float difficultyFactor = 1.0f;
    protected float speedFactor = 1.0f;

    /// <summary>
    /// Zero-based index of the current wave in waveAssets.
    /// </summary>
    protected int wave = 0;

    protected GameObject gameState;
    protected Timeline activeTimeline = null;

    #region IPersistent implementation

    public bool Store( NVStore.NGroup toGroup )
    {
        toGroup.AddValue("waveElapsedTime", this.waveElapsedTime);
        toGroup.AddValue("isPlaying", this.isPlaying ? 1 : 0);
        toGroup.AddValue("eventCursor", this.eventCursor);
        toGroup.AddValue("difficultyFactor", this.difficultyFactor);
        toGroup.AddValue("speedFactor", this.speedFactor);
        toGroup.AddValue("wave", this.wave);
        return true;
    }

    public bool Load( NVStore.NGroup fromGroup )
    {
        this.waveElapsedTime = fromGroup.GetValueFloat("waveElapsedTime", 0);
        this.isPlaying = fromGroup.GetValueInt("isPlaying", 0) > 0 ? true : false;
        this.eventCursor = fromGroup.GetValueInt("eventCursor", 0);
        this.difficultyFactor = fromGroup.GetValueFloat("difficultyFactor", 0);
        this.speedFactor = fromGroup.GetValueFloat("speedFactor", 0);
        this.wave = fromGroup.GetValueInt("wave", 0);
        return true;
    }

    public void PostLoad()
    {
    }

    #endregion


    private void SetWaveAssets()
    {
        GameType.DURATION curDur = GameType.Instance.Duration;
        GameType.MODE curMode = GameType.Instance.Mode;
        foreach(WaveConfiguration cfg in waveDefinitions)
        {
            foreach(DurationModePair pair in cfg.modes.list)
            {
                // A configuration with null waves is passed over even when its pair matches.
                if (pair.duration == curDur && pair.mode == curMode && cfg.waves != null)
                {
                    waveAssets = cfg.waves.waveCollection;
                    return;
                }
            }
        }
        waveAssets = null;
    }

    public virtual void Start()
    {
        gameState = GameObject.Find("GameState");

        SetWaveAssets();

        // An out-of-range saved wave index leaves activeTimeline null, so Update does nothing.
        if (null != waveAssets && wave < waveAssets.Count)
        {
            activeTimeline = new Timeline(waveAssets[wave]);
        }

        if ( null != alarmIndicator )
        {   
            alarmIndicator.Play("idle");

            Light[] alarmLights = alarmIndicator.GetComponentsInChildren<Light>();
            foreach ( Light l in alarmLights )
            {
                l.enabled = false;
            }
            
            alarmIndicator["idle"].wrapMode = WrapMode.Loop;
            alarmIndicator["idle"].normalizedTime = 1.0f;    // go to end of idle. this makes start black.
        }
    }

    private void Update()
    {
        if (isPlaying && activeTimeline != null)
        {
            // increment the current time and then spawn new things.
            float deltaTime = Config.ToTimestep(Time.deltaTime);
            // The step is scaled by the global game speed, so waves run faster when the game is
            // sped up.
            deltaTime *= GameState.Instance.currentSpeedFactor;

            waveElapsedTime += deltaTime;

            // Several events can spawn in one frame when a step covers more than one event time.
            // Because of the strict comparison, an event at time 0 waits for the first nonzero
            // step.
            while (eventCursor < activeTimeline.timelineEvents.Count && activeTimeline.timelineEvents[eventCursor].time < waveElapsedTime)
            {
                Timeline.TimelineEvent currentEvent = activeTimeline.timelineEvents[eventCursor];
                if (currentEvent.isNonCharacter == false)
                {
                    Spawn(currentEvent);
                }
                else
                {
                    // Non-character events are instantiated at the prefab's own position, with no
                    // team, scaling or goals applied.
                    GameObject.Instantiate(currentEvent.spawn);
                }
                eventCursor++;
            }

            // When the last event is spawned the wave counts as finished, even though its raiders
            // may still be alive.
            if (eventCursor >= activeTimeline.timelineEvents.Count)
            {
                isPlaying = false;
                activeTimeline = null;
            }
        }
    }
    
    /// <summary>
    /// waveToPlay is 1-based: playWave(1) plays waveAssets[0]. If it is out of range,
    /// activeTimeline becomes null and isPlaying is left unchanged, but Update then spawns nothing.
    /// </summary>
    public void playWave(int waveToPlay, float difficulty, float speedfactor)
    {
        waveToPlay--;

        waveElapsedTime = 0;
        if (null != waveAssets && waveToPlay < waveAssets.Count)
        {
            activeTimeline = new Timeline(waveAssets[waveToPlay]);
            eventCursor = 0;

            isPlaying = (null != activeTimeline);
        }
        else
        {
            activeTimeline = null;
        }

        difficultyFactor = difficulty;
        speedFactor = speedfactor;

        // Stored zero-based, which is the index Start uses after a load.
        wave = waveToPlay;

        if (alarmIndicator != null)
        {
            // The alarm spins only for a wave that has events; otherwise it goes to the same dark
            // idle state that Start sets.
            if (activeTimeline != null && activeTimeline.timelineEvents.Count > 0 )
            {
                Light[] alarmLights = alarmIndicator.GetComponentsInChildren<Light>();
                foreach ( Light l in alarmLights )
                {
                    l.enabled = true;
                }

                alarmIndicator.CrossFade("spin", 0.5f);
                alarmIndicator["spin"].wrapMode = WrapMode.PingPong;
                // Started by name; each call starts another coroutine that returns the alarm to
                // idle after eight seconds.
                StartCoroutine("killSpinAnim");
            }
            else
            {
                alarmIndicator.Play("idle");
        
                alarmIndicator["idle"].wrapMode = WrapMode.Loop;
                alarmIndicator["idle"].normalizedTime = 1.0f;

                Light[] alarmLights = alarmIndicator.GetComponentsInChildren<Light>();
                foreach ( Light l in alarmLights )
                {
                    l.enabled = false;
                }
            }
        }
    }
    
    IEnumerator killSpinAnim ()
    {
        // WaitForSeconds uses scaled time, so game speed changes affect this delay.
        yield return new WaitForSeconds(8);
        alarmIndicator.CrossFade("idle", 0.5f);
        Light[] alarmLights = alarmIndicator.GetComponentsInChildren<Light>();

        foreach ( Light l in alarmLights )
        {
            l.enabled = false;
            alarmIndicator["idle"].wrapMode = WrapMode.Loop;
        }
    }


    public bool IsPlaying { 
        get {
            return isPlaying;
        }
    }

    /// <summary>
    /// Relies on Start having found the GameState object, and on the prefab carrying AIRaider and
    /// Destructable components.
    /// </summary>
    protected virtual void Spawn(Timeline.TimelineEvent timelineEvent)
    {
        GameObject spawnedRaider = gameState.GetComponent<CharacterManager>().SpawnCharacter( timelineEvent.spawn, this.transform, team );
        if ( null != spawnedRaider )
        {
            AIRaider raider = spawnedRaider.GetComponent<AIRaider>();
            // Catches the raider up by how late it spawned: an event at 10 spawned at elapsed 10.3
            // advances it by 0.3.
            raider.advanceTime( waveElapsedTime - timelineEvent.time);
            raider.normalizeHitpoints( difficultyFactor );
            raider.normalizeSpeed(speedFactor);

            if (timelineEvent.resourceDefinitionOverride != null)
            {
                raider.overrideResourceValue(timelineEvent.resourceDefinitionOverride);
            }

			int stuns = timelineEvent.stunsBeforeDeath;
			// Zero or negative keeps the prefab's own stun count.
			if (stuns > 0)
			{
				spawnedRaider.GetComponent<Destructable>().stunsRemaining=stuns;
			}

            // lets just find all "Goal" game objects for now
            var gameObjects = GameObject.FindGameObjectsWithTag("Goal");
            // Goal transforms are added first and HiddenGoal transforms after them; both searches
            // run again for each spawn.
            foreach (GameObject target in gameObjects)
            {
                spawnedRaider.GetComponent<AIRaider>().seekLocations.Add(target.transform);
            }

            // lets just find all "HiddenGoal" game objects for now
            gameObjects = GameObject.FindGameObjectsWithTag("HiddenGoal");
            foreach (GameObject target in gameObjects)
            {
                spawnedRaider.GetComponent<AIRaider>().seekLocations.Add(target.transform);
            }

            // Reported to GameState only after all per-raider setup is done.
            GameState.Instance.OnRaiderCreated(spawnedRaider);
        }
    }

    private void OnDrawGizmos()
    {
        // Draws a translucent green box the size of the transform's scale, so the point is visible
        // in the editor.
        Gizmos.color = new Color( 0.0f, 1.0f, 0.0f, 0.25f);
        Gizmos.DrawCube(transform.position, transform.localScale);
    }

}
