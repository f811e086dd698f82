/*
 * Holds the named units as two dictionaries of HumanIdentity keyed by poolKey. One is filled from
 * the player's Facebook friends, with keys starting fb; the other holds default identities from a
 * saved file or the DefaultIdentities resource. The singleton is built lazily: it loads the friend
 * pool only when Facebook is enabled, queries friends when fewer than 22 are held, and loads the
 * default pool only while the friend pool is still short. getTopN serves friends first and tops up
 * from defaults, updateIdentityStats copies results back, and Flush saves only identities that
 * have gained experience.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IdentityPool
{
    private const string defaultPoolFilename = "tr3.pool";
    private const string facebookPoolFilename = "tr3.fb";
    /// <summary>
    /// This is the threshold for the friend pool. Below it the constructor queries friends and
    /// loads defaults; at or above it the default pool stays empty and defaultNVStore stays null.
    /// </summary>
    private const int MIN_POOL_SIZE = 22;

    private Dictionary<string, HumanIdentity> fbPool;
    private Dictionary<string, HumanIdentity> defaultPool;

    /// <summary>
    /// A store is null when its pool was never loaded, and Flush then skips that pool and counts it
    /// as a success.
    /// </summary>
    private NVStore fbNVStore;
    private NVStore defaultNVStore;

    private static IdentityPool instance = null;

    /// <summary>
    /// Reads PlayerProfile.Identity, so the player identity must exist before Instance is first
    /// touched, and its enabled state at that moment decides which pools are loaded.
    /// </summary>
    protected IdentityPool()
    {
        this.fbPool = new Dictionary<string, HumanIdentity>();
        this.defaultPool = new Dictionary<string, HumanIdentity>();

        if (PlayerProfile.Identity.FacebookEnabled) {
            // Advanced feature?  Facebook is pretty cool...
            this.fbNVStore = new NVStore(facebookPoolFilename, NVStore.Profile.PLAYER_DATA, "By Mirira Games, LLC");
            // Tries the player-data store first, then falls back to a plain store of the same file
            // name. ReadPool empties the dictionary before each attempt, so if both fail the
            // friend pool is left empty.
            if (!this.ReadPool(fbNVStore, ref this.fbPool)) {
                // Not a failure if the device doesn't support writable data..
                NVStore checkMain = new NVStore(facebookPoolFilename);
                this.ReadPool(checkMain, ref this.fbPool);
            }
        }

        // Are we going to query Facebook for people in this pool?
        if (this.fbPool.Count < IdentityPool.MIN_POOL_SIZE && PlayerProfile.Identity.FacebookEnabled) {
           // The answer is merged in the request's callback, which adds only friends not already
           // held.
           this.QueryFacebookFriends();
        }

        // Top off defaults starting with the 22 I created for tower raiders. 
        if (this.fbPool.Count < IdentityPool.MIN_POOL_SIZE) {
            this.defaultNVStore = new NVStore(defaultPoolFilename, NVStore.Profile.PLAYER_DATA, "By Mirira Games, LLC");
            if (!this.ReadPool(defaultNVStore, ref this.defaultPool)) {
                // Not a failure if the device doesn't support writable data..
                NVStore checkMain = new NVStore(defaultPoolFilename);
                // When neither store can be read, the pool is built from the resource list and
                // written straight to the player-data store.
                if (!this.ReadPool(checkMain, ref this.defaultPool)) {
                    this.InitializeNew(ref this.defaultPool);
                    this.Flush(this.defaultNVStore, ref this.defaultPool);
                } else {
                    // Override default pool with names/Ids defined in e.g. Resources/DefaultIdentities
                    HumanIdentityList defIds = Resources.Load("DefaultIdentities") as HumanIdentityList;
                    // Resource entries missing from the saved pool are added as they are. Entries
                    // already present keep their saved stats and only take the resource's
                    // facebookUserId.
                    if (defIds != null) {
                        foreach (HumanIdentity id in defIds.definition) {
                            if (!this.defaultPool.ContainsKey(id.poolKey)) {
                                this.defaultPool[id.poolKey] = id;
                            } else {
                                this.defaultPool[id.poolKey].facebookUserId = id.facebookUserId;
                            }
                        }
                    }
                }
            } else {
                // Override default pool with names/Ids defined in e.g. Resources/DefaultIdentities
                HumanIdentityList defIds = Resources.Load("DefaultIdentities") as HumanIdentityList;
                // Same merge as above, for a pool read from the player-data store.
                if (defIds != null) {
                    foreach (HumanIdentity id in defIds.definition) {
                        if (!this.defaultPool.ContainsKey(id.poolKey)) {
                            this.defaultPool[id.poolKey] = id;
                        } else {
                            this.defaultPool[id.poolKey].facebookUserId = id.facebookUserId;
                        }
                    }
                }
            }
        }

        // Each login queries friends again and merges the result into the existing pool, so only
        // new friends are added.
        PlayerProfile.Identity.FacebookDidLogIn += () => {
            this.QueryFacebookFriends();
        };

        // Disabling empties only the in-memory friend pool; fbNVStore is left as it is.
        PlayerProfile.Identity.FacebookIsDisabled += () => {
            this.fbPool.Clear();
        };
    }

    /// <summary>
    /// Built on first access, which may read files and start a friends request. It is never rebuilt
    /// afterwards, so the stores opened at that moment are the ones used for the rest of the
    /// session.
    /// </summary>
    public static IdentityPool Instance
    {
        get {
            if (IdentityPool.instance == null) {
                IdentityPool.instance = new IdentityPool();
            }
            return IdentityPool.instance;
        }
    }

    /// <summary>
    /// Lets callers check whether the pool exists without causing it to be built.
    /// </summary>
    public static bool IsInstantiated
    {
        get {
            return !(IdentityPool.instance == null);
        }
    }

    /// <summary>
    /// Replaces the dictionary's contents with the DefaultIdentities resource; a missing resource
    /// leaves it empty. Entries that share a poolKey collapse into one, and the last one is kept.
    /// </summary>
    protected void InitializeNew(ref Dictionary<string, HumanIdentity> identities)
    {
        identities.Clear();
        HumanIdentityList defIds = Resources.Load("DefaultIdentities") as HumanIdentityList;
        if (defIds != null) {
            foreach (HumanIdentity id in defIds.definition) {
                identities[id.poolKey] = id;
            }
        }
    }

    /// <summary>
    /// Both pools are always flushed, because &amp;= does not short-circuit. The result is false if
    /// either commit fails.
    /// </summary>
    public bool Flush()
    {
        bool result = true;
        result &= this.Flush(this.defaultNVStore, ref this.defaultPool);
        result &= this.Flush(this.fbNVStore, ref this.fbPool);
        return result;
    }

    /// <summary>
    /// Returns false when the store cannot be read or has no identities group, and by then the
    /// dictionary is already empty. Entries are keyed by each identity's own poolKey rather than by
    /// the group key, and a duplicate poolKey makes Dictionary.Add throw.
    /// </summary>
    protected bool ReadPool(NVStore nvstore, ref Dictionary<string, HumanIdentity> identities)
    {
        identities.Clear();
        bool result = nvstore.Read();

        if (!result) {
            return result;
        }

        var id = nvstore.Root.GetGroup("identities");
        if (id == null) {
            return false;
        }

        var newIdentities = new Dictionary<string, HumanIdentity>();
        var keys = id.GetChildKeySet();
        foreach (string key in keys) {
            var entry = id.GetGroup(key);
            var ident = new HumanIdentity();
            ident.Load(entry);
            newIdentities.Add(ident.poolKey, ident);
        }
        // The ref parameter is replaced, so after a successful read the caller's field refers to
        // the new dictionary.
        identities = newIdentities;

        return result;
    }

    protected bool Flush(NVStore nvstore, ref Dictionary<string, HumanIdentity> identities)
    {
        if (nvstore != null && identities != null) {
            NVStore.NGroup id = nvstore.Root.AddGroup("identities");

            foreach (var idstore in identities) {
                HumanIdentity ident = idstore.Value;

                // Identities with no carry, speed or resist experience are not written. A friend
                // who was never used is therefore absent from the file and is fetched again by the
                // next friends query.
                if (ident.carryExperience == 0 &&
                    ident.speedExperience == 0 &&
                    ident.resistExperience == 0) {
                    continue;
                }

                NVStore.NGroup entry = id.AddGroup(ident.poolKey);
                ident.Store(entry);
            }

            return nvstore.Commit();
        }

        // A null store or dictionary writes nothing and still reports success.
        return true;
    }

    protected void QueryFacebookFriends()
    {
        // Status goes through Identity, so its listeners see COMMAND QUERY and then CONNECTED or
        // NO LINK.
        PlayerProfile.Identity.FacebookStatus = "COMMAND QUERY";
        // Asks for up to 80 friends in a single request; only that one response is read.
        Facebook.instance.graphRequest("me/friends?fields=id,name,first_name,last_name,hometown,gender,picture,birthday&limit=80",
                                       Prime31.HTTPVerb.GET, 
                                       (error, obj) => {

                 // The ids already held are collected before the error check, so existing entries
                 // and their experience are kept, not overwritten.
                 var storedList = new HashSet<string>();

                 foreach (var id in this.fbPool) {
                    storedList.Add(id.Value.facebookUserId);
                 }

                 if (error != null) {
                      PlayerProfile.Identity.FacebookStatus = "NO LINK";
                      return;
                 }

                 PlayerProfile.Identity.FacebookStatus = "CONNECTED";
                 // Instead of clearing and then creating a new viable pool, automatically
                 // carry over the existing fb user ids

                 var dict = obj as Hashtable;

                 if (dict == null) {
                     return;
                 }

                 var friends = (ArrayList)dict["data"];
                 if (friends == null) {
                     return;
                 }

                 foreach (Hashtable friend in friends) {
                    string fbUserId = null;

                    if (friend != null && friend["id"] != null) {
                        fbUserId = friend["id"].ToString();
                    }

                    // Friends with no id, or already in the pool, are skipped, so a repeated query
                    // only adds newcomers.
                    if (string.IsNullOrEmpty(fbUserId) || storedList.Contains(fbUserId)) {
                        continue;
                    }

                    var id = new HumanIdentity();
                    id.facebookUserId = fbUserId;

                    if (friend != null && friend["first_name"] != null) {
                        id.firstName = friend["first_name"].ToString();
                    } else {
                        id.firstName = "(Unknown)";
                    }

                    if (friend != null && friend["last_name"] != null) {
                        id.lastName = friend["last_name"].ToString();
                    } else {
                        id.lastName = "(Unknown)";
                    }

                    if (friend != null && friend["hometown"] != null) {
                        var homeLocation = friend["hometown"] as Hashtable;
                        if (homeLocation != null && homeLocation["name"] != null) {
                            id.hometown = homeLocation["name"].ToString();
                        } else {
                            id.hometown = "UNKNOWN";
                        }
                    } else {
                        id.hometown = "(Unknown)";
                    }

                    if (friend != null && friend["name"] != null) {
                        id.fullName = friend["name"].ToString();
                    } else {
                        id.fullName = id.firstName;
                    }

                    if (friend != null && friend["gender"] != null) {
                        string gender = friend["gender"].ToString();
                        // Gender is matched without regard to case, so Female gives FEMALE, and
                        // any other text gives UNKNOWN.
                        if (gender.ToLower().CompareTo("male") == 0) {
                            id.gender = HumanIdentity.GENDER.MALE;
                        } else if (gender.ToLower().CompareTo("female") == 0) {
                            id.gender = HumanIdentity.GENDER.FEMALE;
                        } else {
                            id.gender = HumanIdentity.GENDER.UNKNOWN;
                        }
                    } else {
                        id.gender = HumanIdentity.GENDER.UNKNOWN;
                    }

                    // With no picture entry, imageURL keeps whatever value HumanIdentity starts
                    // with.
                    if (friend != null && friend["picture"] != null) {
                        id.imageURL = friend["picture"].ToString();
                    }

                    if (friend != null && friend["birthday"] != null) {
                        id.DOB = friend["birthday"].ToString();
                    } else {
                        id.DOB = "(Unknown)";
                    }

                    // updateIdentityStats relies on the fb prefix in this key to send stats back
                    // to the friend pool.
                    id.poolKey = "fb" + fbUserId;
                    this.fbPool[id.poolKey] = id;
                 }
            });
    }
    public List<HumanIdentity> getMostExperienced(int count)
    {
        return this.getTopN(count, HumanIdentity.ExperienceComparison);
    }

    public List<HumanIdentity> getAlphabetical(int count)
    {
        return this.getTopN(count, HumanIdentity.NameComparison);
    }

    /// <summary>
    /// Fills the list from the friend pool first, sorted by comparison, and only then from the
    /// default pool, which is sorted separately, so a default never comes before a friend. For
    /// example, with count 5 and three friends, the result is all three friends followed by the two
    /// defaults that sort first. A count of 0 or less returns an empty list.
    /// </summary>
    public List<HumanIdentity> getTopN(int count, System.Comparison<HumanIdentity> comparison)
    {
        List<HumanIdentity> identities = new List<HumanIdentity>();
        List<HumanIdentity> tempSortedList = new List<HumanIdentity>();
        
        foreach (var id in this.fbPool) {
            tempSortedList.Add(id.Value);
        }

        tempSortedList.Sort(comparison);

        for (int i = 0; i < tempSortedList.Count; i++) {
            if (identities.Count >= count) {
                return identities;
            }
            identities.Add(tempSortedList[i]);
        }

        tempSortedList = new List<HumanIdentity>();
        foreach (var id in this.defaultPool) {
            tempSortedList.Add(id.Value);
        }

        tempSortedList.Sort(comparison);
        for (int i = 0; i < tempSortedList.Count; i++) {
            if (identities.Count >= count) {
                return identities;
            }
            identities.Add(tempSortedList[i]);
        }


        return identities;
    }

    /// <summary>
    /// Ignores null stats or stats with no key. A key starting with fb goes to the friend pool and
    /// any other key to the default pool.
    /// </summary>
    public void updateIdentityStats(HumanIdentity newStats)
    {
        if (newStats == null || string.IsNullOrEmpty(newStats.poolKey)) {
            return;
        }

        if (newStats.poolKey.StartsWith("fb")) {
            this.updatePoolIdentity(ref this.fbPool, newStats);
        } else {
            this.updatePoolIdentity(ref this.defaultPool, newStats);
        }
  }

    /// <summary>
    /// Copies the stats into the stored identity in place. A key that is not in the pool is
    /// ignored, so this never adds identities.
    /// </summary>
    private void updatePoolIdentity(
        ref Dictionary<string, HumanIdentity> pool, HumanIdentity newStats)
    {
        HumanIdentity entry = null;
        pool.TryGetValue(newStats.poolKey, out entry);
        if (entry != null) {
            entry.CopyStats(newStats);
            pool[newStats.poolKey] = entry;
        }
    }
}
