using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameHitTests
{
    public GameHitTests() { Game.Fresh(11); }

    [Fact]
    public void ACarDrivingIntoATrailDies_TheOwnerIsCreditedAndNamed_ItsCorpseDropsFood_TheBotIsReplaced()
    {
        Game.ToMenu();
        Game.Play();
        var room = Game.GM.roomManager;
        var names = room.players.Keys.ToList();
        var bots = Game.Bots;
        int food = Game.Foods().Count;

        var said = Game.DriveIntoTrail(bots[0], Game.Me);
        Assert.Null(room.getPlayerFromName(bots[0].name));
        Assert.Equal(names.Count, room.players.Count);
        Assert.Single(room.players.Keys.Except(names));
        Assert.Equal(1, Game.Me.stats.killed);
        var popup = Game.GM.uiManager.killUI.GetComponent<KillNotifier>();
        Assert.Equal(bots[0].name, popup.nameText.text);
        Assert.Contains("Haptic: ImpactHeavy", said);
        // Dropped: the score clamped to 5..20 big pieces' worth, plus one.
        int dropped = Mathf.Clamp(bots[0].score, 50, 200) / 10 + 1;
        Assert.InRange(Game.Foods().Count - food, dropped, dropped + 2);

        // A second kill waits for the first name's popup to end.
        Game.DriveIntoTrail(bots[1], Game.Me);
        Assert.Equal(2, Game.Me.stats.killed);
        Assert.Equal(bots[0].name, popup.nameText.text);
        Game.Do("run 1.6");
        Assert.Equal(bots[1].name, popup.nameText.text);

        // A bot into a bot's trail: nobody credits the player. Dead in the first of two physics steps, it is gone
        // before the second: it eats none of its corpse food, which stays for the others.
        var before = Game.Foods();
        int score = bots[2].score;
        Game.DriveIntoTrail(bots[2], bots[3], 2);
        Assert.Null(room.getPlayerFromName(bots[2].name));
        Assert.Equal(2, Game.Me.stats.killed);
        Assert.Equal(names.Count, room.players.Count);
        Assert.Equal(Mathf.Clamp(score, 50, 200) / 10 + 1, Game.Foods().Except(before).Count(f => f.mover != null));
        Game.Do("run 0.5");
        Assert.Equal(score, bots[2].score);
    }

    [Fact]
    public void BumperIntoATrailFacingAwayBouncesBoth_FromBehindOnlySparks()
    {
        Game.ToMenu();
        Game.Play();
        var me = Game.Me;
        var bots = Game.Bots;
        var trail = me.obj.transform.Find("TrailPos");
        var size = trail.GetComponent<BoxCollider2D>().size / 2f;
        // Nose first into the trail's side, turned 100 degrees from the player: only the bumper touches.
        bots[0].transform.rotation = me.transform.rotation * Quaternion.Euler(0f, 0f, -100f);
        bots[0].transform.position += trail.position - me.transform.rotation * Vector3.right * size.x - bots[0].bumper.transform.position;
        var from = me.transform.position;
        int sparks = Sparks();
        Game.Do("run 0.02");
        Assert.True(me.isBouncing && bots[0].isBouncing);
        Assert.Equal(sparks + 1, Sparks());
        Assert.NotNull(Game.GM.roomManager.getPlayerFromName(bots[0].name));
        Game.Do("run 0.2");
        Assert.True(Vector3.Dot(me.transform.position - from, me.carDirection) < 0f);
        Assert.NotNull(Game.Me);

        // Nose into its end, facing the same way: sparks, no bounce.
        Game.Do("run 1.5");
        bots[0].transform.rotation = me.transform.rotation;
        bots[0].transform.position += trail.position - me.transform.rotation * Vector3.up * size.y - bots[0].bumper.transform.position;
        sparks = Sparks();
        Game.Do("run 0.02");
        Assert.Equal(sparks + 1, Sparks());
        Assert.False(me.isBouncing || bots[0].isBouncing);
        Assert.NotNull(Game.GM.roomManager.getPlayerFromName(bots[0].name));
    }

    static int Sparks() { return Enumerable.Range(0, Game.GM.tempObjectsHolder.childCount).Count(i => Game.GM.tempObjectsHolder.GetChild(i).name.StartsWith("Sparks")); }

    [Fact]
    public void ANewCarIsInvincibleAndFlickersForItsFirstSeconds()
    {
        Game.ToMenu();
        Game.Do("tap Play", "run 0.5");
        var me = Game.Me;
        var body = me.obj.GetComponent<Collider2D>();
        Assert.False(body.enabled || me.bumperCollider.enabled);
        Assert.Equal(0.5f, Game.Alpha(me), 3);
        var (at, turn) = (me.transform.position, me.transform.rotation);
        Game.DriveIntoTrail(me, Game.Bots[0]);
        Assert.NotNull(Game.Me);
        me.transform.position = at;
        me.transform.rotation = turn;

        Game.Do("run 1.6");
        var seen = Enumerable.Range(0, 20).Select(i => { Game.Do("run 0.034"); return Game.Alpha(me); }).ToList();
        Assert.All(seen, a => Assert.InRange(a, 0.5f, 1f));
        Assert.True(seen.Max() - seen.Min() > 0.3f);
        Game.Do("run 0.5");
        Assert.Equal(1f, Game.Alpha(me));
        Assert.True(body.enabled && me.bumperCollider.enabled);
        Assert.Null(me.obj.GetComponent<InvincibilityHandler>());
    }

    static string T(GameObject line, string part) { return line.transform.Find(part).GetComponent<TextMeshProUGUI>().text; }

    // The board as shown, and as the scores of this frame would make it.
    static string Shown()
    {
        var ui = Game.GM.uiManager;
        return string.Join("|", ui.rankLines.Select(l => T(l, "Name") + " " + T(l, "Score"))) + "|" + T(ui.myLine, "Name") + " " + T(ui.myLine, "Score")
            + "|" + ui.kills.text + " " + ui.score.text + " " + ui.time.text;
    }

    static string Expected()
    {
        var ranked = Game.GM.roomManager.players.Values.OrderByDescending(p => p.score).ThenBy(p => p.name, System.StringComparer.Ordinal).ToList();
        var me = Game.Me;
        int t = (int)me.stats.timePlayed;
        return string.Join("|", Enumerable.Range(0, 10).Select(i => i < ranked.Count ? i + 1 + ". " + ranked[i].name + " " + ranked[i].score : " "))
            + "|" + (ranked.IndexOf(me) + 1) + ". " + me.name + " " + me.score + "|" + me.stats.killed + " " + me.stats.score + " " + (t / 60).ToString("00") + ":" + (t % 60).ToString("00");
    }

    // The board refreshes once a second: it must match the scores of one of the last frames.
    static Player Refreshed()
    {
        var seen = Enumerable.Range(0, 40).Select(i => { Game.Do("run 0.033"); return Expected(); }).ToList();
        Assert.Contains(Shown(), seen);
        return Game.GM.roomManager.getPlayerFromName(T(Game.GM.uiManager.rankLines[0], "Name").Substring(3));
    }

    [Fact]
    public void TheScoreboardFollowsScores_TheLeaderWearsTheCrown_AFarLeaderIsPointedAt_StatsShow()
    {
        Game.ToMenu();
        Game.Play();
        var ui = Game.GM.uiManager;
        var me = Game.Me;
        // Two bots level on score: name order settles them.
        var pair = Game.Bots.OrderBy(b => b.score).Take(2).ToList();
        pair[0].increaseScore(pair[1].score - pair[0].score);
        var leader = Refreshed();
        Assert.NotEqual(me, leader);
        var crown = ui.myLine.transform.Find("Crown");
        Assert.False(crown.gameObject.activeSelf);
        Assert.Equal(ui.colors[3], ui.myLine.transform.Find("Name").GetComponent<TextMeshProUGUI>().color);
        Assert.All(Game.GM.roomManager.players.Values, p => Assert.Equal(p == leader, p.obj.transform.Find("UI/Crown").gameObject.activeSelf));

        // The far leader is pointed at from the camera, five units its way.
        var pointer = Game.GM.roomManager.crown;
        var cam = Camera.main.transform.position;
        var way = leader.transform.position - new Vector3(cam.x, cam.y);
        Assert.Equal(way.magnitude >= 6f, pointer.activeSelf);
        if (pointer.activeSelf) Assert.True(Vector3.Distance(pointer.transform.position, new Vector3(cam.x, cam.y) + way.normalized * 5f) < 0.5f);

        // Taking the lead moves the crown to the player, hides the pointer and wins the first place achievement.
        me.increaseScore(leader.score + 100 - me.score);
        Assert.Equal(me, Refreshed());
        Assert.True(crown.gameObject.activeSelf);
        Assert.Equal(ui.colors[1], crown.GetComponent<Image>().color);
        Assert.True(me.obj.transform.Find("UI/Crown").gameObject.activeSelf);
        Assert.False(leader.obj.transform.Find("UI/Crown").gameObject.activeSelf);
        Assert.False(pointer.activeSelf);
        Assert.True(Game.GM.shopManager.shopCars.Single(c => c.name == "Champion").unlocked);

        // A room of two cars: the board lists both.
        Game.Restart();
        var room = MainScene.Find("GameManager").GetComponent<RoomManager>();
        room.minPlayers = 1;
        room.maxPlayers = 2;
        Game.ToMenu();
        Game.Play();
        Assert.Equal(2, room.players.Count);
        Refreshed();
    }
}
