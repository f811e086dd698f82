/*
 * A raider that scans for nearby resource pickups, walks to them and absorbs half of each pickup's
 * value. Each gain rescales and recolours the bug, and once the total reaches
 * resourcesNeededToGrow the bug is replaced by the upgrade prefab, which inherits its seek targets
 * and resources. A civilian can carry it through PickUp and release it through SetFree. The
 * carrier's name is saved so PostLoad can hand the bug back to that civilian.
 */
using UnityEngine;

[RequireComponent( typeof( PathFollower ) )]
[RequireComponent( typeof( Destructable ) )]
[RequireComponent( typeof( Character ) )]
[RequireComponent( typeof( ObjectSerializer ) )]
public class AIBug : AIRaider, IPersistent
{
    public GameObject upgrade;
    public GameObject resourceNotificationTemplate;
    /// <summary>
    /// Name of the carrying object; it is null while the bug is free, and then Store writes no
    /// owner.
    /// </summary>
    private string ownerName = null;
    public float resourcesNeededToGrow = 11.0f;
    public float growthThreshold1 = 0.5f;
    public float growthThreshold2 = 5.5f;   
    public Material baseMaterial;
    public Material growthMaterial1;
    public Material growthMaterial2;
    public SkinnedMeshRenderer mesh;

    #region IPersistent
    public bool Store( NVStore.NGroup toGroup )
    {
        if ( this.ownerName != null )
        {
            toGroup.AddValue( "owner", this.ownerName );
        }
        return base.Store( toGroup );
    }

    public bool Load( NVStore.NGroup fromGroup )
    {
        this.ownerName = fromGroup.GetValue( "owner" );
        return base.Load( fromGroup );
    }

    public void PostLoad()
    {
        base.PostLoad();
        this.setMaterialByResourceValue();

        if ( this.ownerName != null )
        {
            // The carrier is found by object name, so the name must be unique in the scene for the
            // bug to return to the right civilian.
            GameObject owner = GameObject.Find( this.ownerName );
            if ( owner != null )
            {
                AICivilian civ = owner.GetComponent<AICivilian>();
                if ( civ != null )
                {
                    civ.AcquireCollectableResource( this.gameObject );
                }
            }
        }
    }
    #endregion

    protected void setMaterialByResourceValue()
    {
        Material bugMat = this.baseMaterial;
        TweenScale tweenScaler = this.GetComponent<TweenScale>();
        // Scale grows linearly with stored resources: at 5.5 of 11 the factor is 1 + 0.5 × 0.5 =
        // 1.25.
        float scaleFactor = 1.0f + (resourceValue / resourcesNeededToGrow) * 0.5f;
        tweenScaler.to = new Vector3(scaleFactor, scaleFactor, scaleFactor);
        tweenScaler.style = UITweener.Style.Once;
        tweenScaler.duration = 1.0f;
        tweenScaler.Play(true);
        
        // The thresholds are strict: a value exactly at growthThreshold2 still uses
        // growthMaterial1.
        if ( this.resourceValue > this.growthThreshold2 )
        {
            bugMat = this.growthMaterial2;
        }
        else if ( this.resourceValue > this.growthThreshold1 )
        {
            bugMat = this.growthMaterial1;
        }

        // Renderer.materials returns a copy, so the slots are overwritten in a local array that is
        // then assigned back, all with the same material.
        Material[] materials = this.mesh.materials.Clone() as Material[];
        for ( int i = 0; i < materials.Length; i++ )
        {
            materials[ i ] = bugMat;
        }
        this.mesh.materials = materials;
    }

    protected override void radarPing()
    {
        // The scan runs only while seeking or idle, so a chase or a capture is not interrupted.
        if ( this.state == AI_STATE.SEEKING || this.state == AI_STATE.IDLE )
        {
            LayerMask mask = Layers.MASK_RESOURCE;
            Collider[] hitColliders = Physics.OverlapSphere( transform.position, 45.0f, mask );
            if ( hitColliders.Length > 0 )
            {
                // The array has one slot per hit; slots for colliders that aren't resource pickups
                // stay null.
                Transform[] path = new Transform[hitColliders.Length];
                int i = 0;
                while ( i < hitColliders.Length )
                {
                    //find at least 1 live resource collectable
                    if ( hitColliders[ i ].GetComponent<ResourceCollectable>() != null &&
                        hitColliders[ i ].GetComponent<ResourceCollectable>().collectableType == ResourceCollectable.COLLECTABLE_TYPE.RESOURCES )
                    {
                        // A pickup within 8 units is eaten on the spot and the scan ends without
                        // building a path.
                        if ( Vector3.Distance( transform.position, hitColliders[ i ].transform.position ) < 8.0f )
                        {
                            // too close direct so skip ruin
                            AcquireResources( hitColliders[ i ].gameObject );
                            if ( this.gameObject != null )
                            {
                                this.State = AI_STATE.SEEKING;
                            }
                            return;
                        }
                        path[ i ] = hitColliders[ i ].transform;
                    }                    
                    i++;
                }
                this.follower.Goto( path );
                this.CompletionCallback = PathCompletionCallback.ChasePathComplete;
                // An idle bug gets the path but stays in IDLE.
                if ( this.state != AI_STATE.IDLE )
                {
                    this.State = AI_STATE.CHASING;
                }
            }
            else
            {
                // With nothing in range, an idle bug whose follower has nowhere to go switches to
                // seeking.
                if ( this.state == AI_STATE.IDLE && !this.follower.willMove() )
                {
                    this.State = AI_STATE.SEEKING;
                }
            }
        }
    }

    public void AcquireResources( GameObject resourcez )
    {
        // Half the pickup's VALUE is added: a pickup worth 4 adds 2.
        this.resourceValue += ( resourcez.GetComponent<ResourceCollectable>().VALUE * 0.5f );
        if ( this.resourceValue >= this.resourcesNeededToGrow )
        {
            //grow into upgraded bug.

            GameObject bug = GameObject.Find( "GameState" ).GetComponent<CharacterManager>().SpawnCharacter( upgrade, transform, GetComponent<Character>().UnitTeam );
            GameObject[] goal = GameObject.FindGameObjectsWithTag( "Goal" );
            // The upgrade takes this bug's seek locations and, further down, its accumulated
            // resources; then this bug is destroyed.
            bug.GetComponent<AIRaider>().seekLocations = this.seekLocations;
            bug.AddComponent<TweenScale>();
            bug.GetComponent<Destructable>().normalizeHitpoints( 1.0f );
            bug.GetComponent<PathFollower>().normalizeSpeed( 1.0f );
            TweenScale tweenScaler = bug.GetComponent<TweenScale>();
            // The new bug tweens from 0.6 to full size over 2 seconds and is lifted 2 units.
            tweenScaler.from = new Vector3( 0.6f, 0.6f, 0.6f );
            tweenScaler.to = Vector3.one;
            tweenScaler.style = UITweener.Style.Once;
            tweenScaler.duration = 2.0f;
            tweenScaler.eventReceiver = this.gameObject;
            bug.transform.Translate( 0.0f, 2.0f, 0.0f );
            bug.GetComponent<AIRaider>().resourceValue += this.resourceValue;
            GameObject.Destroy( this.gameObject );
       
        }
        else
        {
            this.setMaterialByResourceValue();
            Destructable d = this.GetComponent<Destructable>();
            if ( d != null )
            {
                d.SlowDamage( 1.5f, 2.5f );
            }
        }
        // The pickup is consumed whether or not the bug grew.
        resourcez.GetComponent<ResourceCollectable>().ConsumeMe();
    }

    public void PickUp( GameObject collector, Transform attachPoint )
    {
        // The carrier's name is kept for Store so the pairing survives a save.
        this.ownerName = collector.name;
        this.transform.parent = attachPoint;
        this.transform.localPosition = Vector3.zero;
        this.transform.localRotation = Quaternion.identity;
        // Clearing the Raiders tag hides the carried bug from tag searches such as the dropship's
        // Raiders count.
        this.gameObject.tag = "Untagged";
        this.gameObject.layer = Layers.DEFAULT;

        this.State = AI_STATE.CAPTURED;
    }

    public void SetFree()
    {
        this.ownerName = null;
        this.transform.parent = null;
        this.gameObject.tag = "Raiders";
        this.gameObject.layer = Layers.BUG;

        // Restoring the tag and the bug layer makes it findable again, and it heads for an exit.
        this.State = AI_STATE.SEEK_TO_EXIT;
    }

    public void ConsumeMe()
    {
        Destructable d = this.GetComponent<Destructable>();
        if ( d != null )
        {
            // The kill is credited to the player team.
            d.KillMe( GameState.Instance.playerTeam );
        }
    }
}
