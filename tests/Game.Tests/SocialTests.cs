/*
 * Drives the social screen's Facebook connection end to end through simulated clicks. The tests
 * check what connecting, liking, disconnecting, restarting and a failed login do to the profile
 * balance, the commander badge and the identity pool, and how Heyzap scores, check-ins,
 * leaderboards and forum links are reached. Person builds the hashtable shape fed in as a Facebook
 * user record. Account installs one as the logged-in user with a friend list, empties likes and
 * posts, and logs out any valid session so the connect starts unconnected. Every test begins with
 * Fresh.Device and ends by asserting that Host.Errors is empty.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;
using static Player;

public class SocialTests
{
    /// <summary>
    /// The birthday is the same for every person, and hometown is a nested table holding only a
    /// name, which is the value the badge and identity cell location labels are later checked
    /// against.
    /// </summary>
    static Hashtable Person(string id, string first, string last, string town)
    {
        return new Hashtable { { "id", id }, { "name", first + " " + last }, { "first_name", first }, { "last_name", last }, { "birthday", "01/02/1990" }, { "hometown", new Hashtable { { "name", town } } } };
    }

    /// <summary>
    /// A null me installs no user, which the failed-login test uses to get the NO LINK status. The
    /// logout runs only while a session is valid, so a session from before this call cannot satisfy
    /// the connect that follows.
    /// </summary>
    static void Account(Hashtable me, params Hashtable[] friends)
    {
        Facebook.instance.me = me;
        Facebook.instance.friends.Clear();
        Facebook.instance.friends.AddRange(friends);
        Facebook.instance.likes.Clear();
        Facebook.instance.posts.Clear();
        if (FacebookAndroid.isSessionValid()) FacebookAndroid.logout();
    }

    [Fact]
    public void ConnectingFillsTheCommanderAndHiresFriendsAndLikesAndLoginGrantTheirCreditsOnce()
    {
        Fresh.Device();
        Account(Person("100", "Ada", "Lane", "Springfield"), Person("200", "Bo", "Friend", "Shelbyville"));
        OpenScreen("button_social");
        Assert.True(UICamera.Click(Find<FacebookOffPanel>().transform.Find("Connect").gameObject));
        Host.Run(0.5f, 0.1f);
        FacebookOnPanel on = Find<FacebookOnPanel>();
        Assert.Null(Find<FacebookOffPanel>());
        Assert.Equal("[ffB33F]status:[-] CONNECTED", on.statusLabel.text);
        CommanderBadge badge = on.attachBadge.GetComponentInChildren<CommanderBadge>();
        Assert.Equal("Ada Lane", badge.nameLabel.text);
        Assert.Equal("Springfield", badge.hometownLabel.text);
        Assert.Equal("01/02/1990", badge.DOBlabel.text);
        Assert.False(badge.facebookImage.enabled);
        // Connecting grants 75 credits. The two LikeGame clicks below raise the balance by exactly
        // 100 in total, to 175, and the facebook100 credit becomes owned.
        Assert.Equal(75, PlayerProfile.Profile.VirtualCurrencyBalance);
        // Bo, the only friend passed to Account, is expected to head the identity pool by
        // experience right after connecting.
        Assert.Equal("Bo", IdentityPool.Instance.getMostExperienced(1)[0].firstName);

        UICamera.Click(on.transform.Find("LikeGame").gameObject);
        UICamera.Click(on.transform.Find("LikeGame").gameObject);
        Assert.Equal(175, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.True(PlayerProfile.Profile.Credits.IsOwned("facebook100"));

        UICamera.Click(GameObject.Find("screen_social/Panel/Back"));
        Host.Run(0.5f, 0.1f);
        UICamera.Click(GameObject.Find("button_play"));
        Host.Run(0.5f, 0.1f);
        // Two single steps after Continue come before the confirm panel's identity cells are read,
        // and its first cell must be the friend.
        UICamera.Click(Find<SelectPanel>().continueButton);
        Host.Step(0.1f);
        Host.Step(0.1f);
        IdentityCell friend = Find<ConfirmPanel>().identitiesRoot.GetComponentsInChildren<IdentityCell>()[0];
        Assert.Equal("Bo", friend.nameLabel.text);
        Assert.Equal("Shelbyville", friend.locationLabel.text);
        UICamera.Click(friend.infoButton.gameObject);
        // The badge is found before the step, so its labels are checked after one frame has
        // passed.
        EmployeeBadge employee = Find<EmployeeBadge>();
        Host.Step(0.1f);
        Assert.Equal("Bo Friend", employee.nameLabel.text);
        Assert.Equal("Yes", employee.fbFriendLabel.text);
        Assert.False(employee.facebookImage.enabled);
        UICamera.Click(employee.cancelButton.gameObject);
        UICamera.Click(Find<ConfirmPanel>().transform.Find("Cancel").gameObject);
        Host.Step(0.1f);
        UICamera.Click(GameObject.Find("button_social"));
        Host.Run(0.5f, 0.1f);
        // The on reference was captured on the first visit to the screen, and its Disconnect
        // button is used after returning to the screen.
        UICamera.Click(on.transform.Find("Disconnect").gameObject);
        Host.Run(0.5f, 0.1f);
        Assert.NotNull(Find<FacebookOffPanel>());
        Assert.False(FacebookAndroid.isSessionValid());

        // The commander's name and the hired friend must both persist across the restart, even
        // though the account was disconnected.
        Fresh.Restart();
        Assert.Equal("Ada Lane", PlayerProfile.Identity.FullName);
        Assert.Equal("Bo", IdentityPool.Instance.getMostExperienced(1)[0].firstName);
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void InALevelTheHudsScreenshotButtonPostsTheScreenWithACaptionNamingThePlayer()
    {
        Fresh.Device();
        Account(Person("100", "Ada", "Lane", "Springfield"));
        OpenScreen("button_social");
        UICamera.Click(Find<FacebookOffPanel>().transform.Find("Connect").gameObject);
        Host.Run(0.5f, 0.1f);
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);

        Assert.True(UICamera.Click(GameObject.Find("HUD/Screenshot")));
        Host.Run(1.5f, 0.1f);
        // Assert.Single requires the screenshot button to produce exactly one post, and that
        // caption must begin with the player's first name followed by a space.
        Assert.StartsWith("Ada ", Assert.Single(Facebook.instance.posts));
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void AFailedLoginShowsItsStatusAndGrantsNothing()
    {
        Fresh.Device();
        // With no user installed, the connect fails. The screen still shows the on panel carrying
        // the failure status, no session becomes valid, and the balance stays at 0.
        Account(null);
        OpenScreen("button_social");
        Assert.True(UICamera.Click(Find<FacebookOffPanel>().transform.Find("Connect").gameObject));
        Host.Run(0.5f, 0.1f);
        Assert.Equal("[ffB33F]status:[-] NO LINK", Find<FacebookOnPanel>().statusLabel.text);
        Assert.False(FacebookAndroid.isSessionValid());
        Assert.Equal(0, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void AHordeScoreReachesItsBoardAndTheBoardsCheckInAndForumsOpenFromTheBridge()
    {
        Fresh.Device();
        HeyzapLib.scores.Clear();
        HeyzapLib.leaderboardsShown.Clear();
        HeyzapLib.checkins.Clear();
        // Each recorded score is a string array whose index 0 is the board id and index 2 a
        // display text. The horde run must submit to level01's horde board with text ending in
        // Waves.
        Program.Play("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.HORDE, GameType.DIFFICULTY.EASY, 300f, _ => { });
        Assert.Contains(HeyzapLib.scores, s => s[0] == "lb_level01_horde_free" && s[2].EndsWith("Waves"));

        // The first main-menu load must offer the check-in prompt, and clicking it records one
        // check-in. After the second load the prompt is gone.
        Application.LoadLevel("mainmenu");
        Host.Run(3.5f, 0.1f);
        LeaderboardCheckin checkin = Find<LeaderboardCheckin>();
        UICamera.Click(checkin.gameObject);
        Assert.Single(HeyzapLib.checkins);
        Application.LoadLevel("mainmenu");
        Host.Run(3.5f, 0.1f);
        Assert.Null(Find<LeaderboardCheckin>());

        Account(Person("100", "Ada", "Lane", "Springfield"));
        Assert.True(UICamera.Click(GameObject.Find("button_social")));
        Host.Run(0.5f, 0.1f);
        UICamera.Click(Find<FacebookOffPanel>().transform.Find("Connect").gameObject);
        Host.Run(0.5f, 0.1f);
        UICamera.Click(Find<FacebookOnPanel>().transform.Find("Leaderboards").gameObject);
        UICamera.Click(Find<FacebookOnPanel>().transform.Find("Forums").gameObject);
        // Exactly one leaderboard show is recorded from the Leaderboards button, and the Forums
        // button logs an OpenURL with an http address.
        Assert.Equal(new[] { "" }, HeyzapLib.leaderboardsShown);
        Assert.Contains(Host.Log, l => l.StartsWith("OpenURL http"));
        // Either event name satisfies this check, so it only proves that at least one of the two
        // was reported.
        Assert.Contains(AndroidJava.Flurry.events, e => e[0] == "Facebook.Enable" || e[0] == "CREDIT_UNLOCK");
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }
}
