/*
 * Keeps the player's profile fields and social-network link state, saves them to an NVStore group,
 * and drives the Facebook login flow through the Prime31 plugin. Login starts in two cases: when
 * FacebookEnabled is switched on, or when a saved profile that had it on is read back. The
 * plugin's success event then runs getUserDetails, which queries the profile, refills the fields,
 * raises PlayerIdentityChanged and FacebookDidLogIn, and walks the page-like checks that unlock
 * credits. Every status step goes through the FacebookStatus setter, so FacebookStatusChange
 * listeners see each change. All fields start null until Read or InitializeNew has run.
 */
using UnityEngine;
using System.Collections;

public class Identity {

    /// <summary>
    /// Raised with the full name once a profile query succeeds and the fields have been refilled.
    /// </summary>
    public event PlayerName PlayerIdentityChanged;

    public event IdentityDelegate FacebookIsEnabled;
    public event IdentityDelegate FacebookIsDisabled;
    /// <summary>
    /// Raised after the profile query succeeds, the credit is unlocked and the profile is flushed;
    /// IdentityPool subscribes here to refill its friend pool.
    /// </summary>
    public event IdentityDelegate FacebookDidLogIn;
    /// <summary>
    /// Receives every value written through the FacebookStatus setter, including a value equal to
    /// the previous one.
    /// </summary>
    public event IdentityStatusDelegate FacebookStatusChange;

    public const string towerRaidersPageId = "YOUR_TOWER_RAIDERS_PAGE_ID";
    public const string ixbelorGamesPageId = "YOUR_STUDIO_PAGE_ID";
    //
    // Defaults
    //
    private string firstName;
    private string lastName;
    private string fullName;
    private string gender;
    private string hometown;
    private string dob;
    
    //
    // Facebook Integration
    //
    private string facebookUserId;
    private string facebookProfilePicUrl;
    /// <summary>
    /// Holds status text such as CONNECTING, CONNECTED, NO LINK or DISABLED, and is only written
    /// through FacebookStatus so listeners are always told.
    /// </summary>
    private string facebookStatus;
    /// <summary>
    /// Saved as 1 or 0 by Flush; Read sets it directly, without raising the enabled or disabled
    /// events.
    /// </summary>
    private bool facebookEnabled;

    public delegate void IdentityDelegate();
    public delegate void IdentityStatusDelegate(string newStatus);
    public delegate void PlayerName(string Name);


    /** Constructor to initlize the FB Connect with the appID **/
    public Identity()
    {
        // The handlers capture this instance, so every login success the plugin reports runs this
        // object's getUserDetails, while failures and logouts only change the status text.
        FacebookAndroid.init("YOUR_FACEBOOK_APP_ID");

        //
        // GET USER DETAILS (see below)
        //
        FacebookManager.loginSucceededEvent += () => {
            this.getUserDetails();
        };

        FacebookManager.loginFailedEvent += (result) => {
            this.FacebookStatus = "NO LINK";
        };

        FacebookManager.loggedOutEvent += () => {
            this.FacebookStatus = "DISCONNECTED";
        };
    }

    public string FirstName
    {
        get {
            return this.firstName;
        }
    }

    public string FullName
    {
        get {
            return this.fullName;
        }
    }

    public string LastName
    {
        get {
            return this.lastName;
        }
    }

    public string DOB
    {
        get {
            return this.dob;
        }
    }

    public string Hometown
    {
        get {
            return this.hometown;
        }
    }

    public string FacebookUserId
    {
        get {
            return this.facebookUserId;
        }
    }

    public string FacebookProfilePicUrl
    {
        get {
            return this.facebookProfilePicUrl;
        }
    }

    public bool FacebookEnabled
    {
        get {
            return this.facebookEnabled;
        }
        set {
            // There are three cases. Switching on from off starts a login. Switching off while a
            // session is valid stores false before logging out, so anything reacting to the logout
            // already sees the flag cleared. Anything else, including setting true while already
            // true, only stores the value and does not log in.
            if (!this.facebookEnabled && value) {
                this.facebookEnabled = value;
                this.logInToFacebook();
             } else if (!value && FacebookAndroid.isSessionValid()) {
                this.facebookEnabled = value;  // Must do this here since we're setting 
                FacebookAndroid.logout();      // enabled = false
             } else {
                this.facebookEnabled = value;  // Always important!  Leave this at the end.
             }

             // The enabled or disabled event fires on every assignment, even when the value did
             // not change.
             if (value) {
                if (FacebookIsEnabled != null) {
                    FacebookIsEnabled();
                }
             } else {
                if (FacebookIsDisabled != null) {
                    FacebookIsDisabled();
                }
             }
        }
    }

    public string FacebookStatus
    {
        get {
            return this.facebookStatus;
        }
        set {
            this.facebookStatus = value;
            if (FacebookStatusChange != null) {
                FacebookStatusChange(this.facebookStatus);
             }
        }
    }

    /// <summary>
    /// Resets the player to the fresh defaults. Only the status goes through its setter, so
    /// FacebookStatusChange fires with DISABLED but no enabled or disabled event is raised.
    /// </summary>
    public void InitializeNew()
    {
        this.firstName = "commander";
        this.lastName = string.Empty;
        this.fullName = "you";
        this.gender = "gender";
        this.dob = "(UNKNOWN)";
        this.hometown = "(UNKNOWN)";
        this.facebookEnabled = false;
        this.facebookProfilePicUrl = null;
        this.facebookUserId = null;
        this.FacebookStatus = "DISABLED";
    }

    /// <summary>
    /// Loads the fields that Flush writes. facebookEnabled counts as on for any stored value above
    /// 0 and as off when the key is missing, since the default passed is 0. Always returns true.
    /// </summary>
    public bool Read(NVStore.NGroup fromGroup)
    {
        this.firstName      = fromGroup.GetValue("firstName");
        this.lastName       = fromGroup.GetValue("lastName");
        this.fullName       = fromGroup.GetValue("fullName");
        this.hometown       = fromGroup.GetValue("hometown");
        this.dob            = fromGroup.GetValue("dob");
        this.facebookEnabled = fromGroup.GetValueInt("facebookEnabled", 0) > 0 ? true : false;
        this.facebookUserId = fromGroup.GetValue("facebookUserId");
        this.gender         = fromGroup.GetValue("gender");
        this.facebookProfilePicUrl = fromGroup.GetValue("facebookProfilePicUrl");
        //
        // If they are Facebook Enabled already, do a reload of their
        // facebook access token - it can expire.
        //
        if (this.facebookEnabled) {
            // logInToFacebook sets CONNECTING, and a later login success runs getUserDetails,
            // which overwrites the fields just read.
            this.logInToFacebook();
        } else {
            this.FacebookStatus = "DISABLED";
        }
        return true;
    }

    /// <summary>
    /// A null user id or picture URL is left out rather than written, and every other field is
    /// written as it is. The store is not committed here; that is left to the caller. Always
    /// returns true.
    /// </summary>
    public bool Flush(NVStore.NGroup toGroup)
    {
        toGroup.AddValue("firstName", this.firstName);
        toGroup.AddValue("lastName", this.lastName);
        toGroup.AddValue("fullName", this.fullName);
        toGroup.AddValue("facebookEnabled", this.facebookEnabled ? 1 : 0);
        if (this.facebookUserId != null) {
            toGroup.AddValue("facebookUserId", this.facebookUserId);
        }
        toGroup.AddValue("gender", this.gender);
        toGroup.AddValue("hometown", this.hometown);
        toGroup.AddValue("dob", this.dob);
        if (this.facebookProfilePicUrl != null) {
            toGroup.AddValue("facebookProfilePicUrl", this.facebookProfilePicUrl);
        }
        return true;
    }

    /// <summary>
    /// Only starts the login; the outcome comes back through the plugin events wired in the
    /// constructor, and a success leads on to getUserDetails.
    /// </summary>
    protected void logInToFacebook()
    {
        this.FacebookStatus = "CONNECTING";

        string[] permissions = new string[] { "user_games_activity", "user_likes", "user_birthday", 
                                              "friends_birthday", "friends_hometown", "user_hometown"
                                            };
        FacebookAndroid.loginWithRequestedPermissions(permissions);
    }

    protected void getUserDetails()
    {
        this.FacebookStatus = "COMMANDER QUERY";
        // Each profile field falls back to its own default when the response is not a table or
        // lacks that key, so one missing field never blocks the others.
        Facebook.instance.graphRequest("me?fields=id,name,first_name,last_name,gender,picture,hometown,birthday", Prime31.HTTPVerb.GET, (error, obj) => {
            if (error != null) {
                this.FacebookStatus = "NO LINK";
                return;
            }

            // CONNECTED is set before any field is parsed, so listeners see it even when the
            // response carries no usable fields.
            this.FacebookStatus = "CONNECTED";

            var dict = obj as Hashtable;

            if (dict != null && dict["id"] != null) {
                this.facebookUserId = dict["id"].ToString();
            } else {
                this.facebookUserId = null;
            }

            if (dict != null && dict["first_name"] != null) {
                this.firstName = dict["first_name"].ToString();
            } else {
                this.firstName = "COMMANDER";
            }

            if (dict != null && dict["last_name"] != null) {
                this.lastName = dict["last_name"].ToString();
            } else {
                this.lastName = string.Empty;
            }

            if (dict != null && dict["name"] != null) {
                this.fullName = dict["name"].ToString();
            } else {
                this.fullName = "You";
            }

            if (dict != null && dict["gender"] != null) {
                this.gender = dict["gender"].ToString();
            } else {
                this.gender = "gender";
            }

            if (dict != null && dict["birthday"] != null) {
                this.dob = dict["birthday"].ToString();
            } else {
                this.dob = "(UNKNOWN)";
            }

            // Hometown arrives as a nested table. A present but unreadable one gives UNKNOWN, and
            // an absent one gives (UNKNOWN).
            if (dict != null && dict["hometown"] != null) {
                var homeLocation = dict["hometown"] as Hashtable;
                if (homeLocation != null && homeLocation["name"] != null) {
                    this.hometown = homeLocation["name"].ToString();
                } else {
                    this.hometown = "UNKNOWN";
                }
            } else {
                this.hometown = "(UNKNOWN)";
            }

            if (dict != null && dict["picture"] != null) {
                this.facebookProfilePicUrl = dict["picture"].ToString();
            } else {
                this.facebookProfilePicUrl = null;
            }

            if (PlayerIdentityChanged != null) {
                PlayerIdentityChanged(this.fullName);
            }

            // This runs after every successful query, not just the first, and the profile is
            // flushed at once so the credit is saved.
            PlayerProfile.Profile.Credits.UnlockCredit("facebook75");
            PlayerProfile.Profile.Flush();
            // Reading Instance builds the pool on first use, which subscribes it to
            // FacebookDidLogIn just before that event is raised below.
            var pool = IdentityPool.Instance;

            if (this.FacebookDidLogIn != null) {
                this.FacebookDidLogIn();
            }

            // The like checks run in order. If facebook100 is not owned, the tower raiders page is
            // checked first and its callback goes on to the studio page. If facebook100 is owned,
            // only the studio page is checked, and if both credits are owned no request is made.
            if (!PlayerProfile.Profile.Credits.IsOwned("facebook100")) {
                this.getTowerRaidersLikeStatus();
            } else if (!PlayerProfile.Profile.Credits.IsOwned("ixbelor50")) {
                this.getIxbelorGamesLikeStatus();
            }
            
        });
    }

    /// <summary>
    /// Reports the page as liked whenever the response table has a non-null data entry. On a
    /// request error the callback is never invoked, so a chained check stops there.
    /// </summary>
    protected void getLikeStatus(string whom, System.Action<string, bool> callback)
    {
		Facebook.instance.graphRequest("me/likes/" + whom, Prime31.HTTPVerb.GET, (error, obj) => {
			if (error != null) {
				return;
			}
			
			var dict = obj as Hashtable;

            if (dict != null && dict["data"] != null) {
                callback(whom, true);
            } else {
                callback(whom, false);
            }
        });
    }

    /// <summary>
    /// Skipped while disabled. Unlocks ixbelor50 only when the page is reported liked; a not-liked
    /// answer changes nothing.
    /// </summary>
    protected void getIxbelorGamesLikeStatus()
    {
        if (!this.FacebookEnabled) {
            return;
        }
        this.getLikeStatus(Identity.ixbelorGamesPageId, (whom, isLiked) => {
            if (isLiked) {
                PlayerProfile.Profile.Credits.UnlockCredit("ixbelor50");
            }
        });
   }

    protected void getTowerRaidersLikeStatus()
    {
        if (!this.FacebookEnabled) {
            return;
        }
        this.getLikeStatus(Identity.towerRaidersPageId, (whom, isLiked) => {
            if (isLiked) {
                PlayerProfile.Profile.Credits.UnlockCredit("facebook100");
            }

            // This runs whether or not the page was liked, so the studio page is still checked
            // after a not-liked answer.
            if (!PlayerProfile.Profile.Credits.IsOwned("ixbelor50")) {
                this.getIxbelorGamesLikeStatus();
            }
        });
    }

    /// <summary>
    /// Posts a like for the given page id. On success it reruns the tower raiders check, whatever
    /// the id was, and that check also reaches the studio check while ixbelor50 is not owned.
    /// Errors end the call with no message.
    /// </summary>
    public void setLikeStatus(string whom)
    {
        if (!this.FacebookEnabled) {
            return;
        }
		Facebook.instance.post("me/likes/" + whom, (error, obj) => {
			if (error != null) {
				return;
			}

            // Looking back: Oh well.  Do the HTTP request and hope the like FB status
            // is written.
            this.getTowerRaidersLikeStatus();
		});
    }

    /// <summary>
    /// Does nothing while disabled. The outcome is shown as a queued HudInterface message, red on
    /// error and blue on success.
    /// </summary>
    public void PostScreenShot(byte[] bytes, string message)
    {
        if (!this.FacebookEnabled) {
            return;
        }
        Facebook.instance.postImage(bytes, message, (error, obj) => {
            if (error != null) {
                if (HudInterface.Instance != null) {
                    HudInterface.Instance.showMessageQueued("Error posting screenshot: " + error.ToString(),
                                                            Color.red, 0, 4);
                }
            } else if (HudInterface.Instance != null) {
                HudInterface.Instance.showMessageQueued("Screenshot posted to Facebook", Color.blue, 0, 4);
            }
        });
    }
}
