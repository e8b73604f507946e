/*
 * Checks food and bots in a game started fresh with seed 11 for each test, always going from the
 * menu into play first. The food test steers the player's car with stick commands to a piece, then
 * out of its starting zone, and checks the zone manager's active block and the food it keeps on
 * both before and after. The bot test first lets the game run, then swaps one bot's manager level
 * by level and calls calculate directly on hand-placed cars and food, reading the answered
 * direction; a z of 1 is read as a boost.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameFoodTests
{
    /// <summary>
    /// Seed 11 fixes Unity's random sequence, so every test in this class starts from the same
    /// draws.
    /// </summary>
    public GameFoodTests() { Game.Fresh(11); }

    // Only the player's zone and its neighbours keep their food on.
    static void FoodOnlyAroundTheCar()
    {
        var zones = Game.GM.zoneManager;
        // The active zone must be the one the car stands in, and every piece in every zone must be
        // on exactly when isZoneActive says its zone is.
        Assert.Equal(zones.getZoneContaining(Game.Me.transform.position), zones.activeZoneIndex);
        var food = Game.GM.foodSpawner.active;
        for (int i = 0; i < zones.nbOfZonesPerLine; i++)
            for (int j = 0; j < zones.nbOfZonesPerLine; j++)
                Assert.All(food[i, j], f => Assert.Equal(zones.isZoneActive(i, j), f.gameObject.activeSelf));
    }

    [Fact]
    public void EatingRaisesScoreBumperTrailAndZoom_TheFoodComesBack_OnlyZonesAroundThePlayerKeepFood()
    {
        Game.ToMenu();
        Game.Play();
        var me = Game.Me;
        // Baselines before eating: bumper height, trail particle lifetime and camera size, each of
        // which must grow after a single piece.
        var (bumper, trail, zoom) = (me.bumper.transform.localScale.y, me.ps.main.startLifetimeMultiplier, Camera.main.orthographicSize);
        int count = Game.Foods().Count;
        FoodOnlyAroundTheCar();

        int before = me.score;
        var food = Game.DriveToFood();
        // The score rises by exactly the eaten piece's points, and the stats mirror it.
        Assert.Equal(before + food.points, me.score);
        Assert.Equal(me.score, me.stats.score);
        Assert.True(me.stats.foodEaten >= 1);
        Assert.True(me.bumper.transform.localScale.y > bumper);
        Assert.True(me.ps.main.startLifetimeMultiplier > trail);
        Assert.True(Camera.main.orthographicSize > zoom);
        // Eaten food comes back, so the count never falls below the starting count.
        Assert.True(Game.Foods().Count >= count);

        // Drive out of the zone: the active block moves with the car.
        var zones = Game.GM.zoneManager;
        var zone = zones.activeZoneIndex;
        // Steers toward x = 0, away from the side the car is on, so it crosses a zone border.
        var way = Game.Me.transform.position.x > 0f ? "-1 0" : "1 0";
        // At most 200 steps of 0.05 s, i.e. 10 s of driving, stopping as soon as the active zone
        // changes.
        for (int i = 0; i < 200 && zones.activeZoneIndex == zone; i++) Game.Do("stick " + way, "run 0.05");
        Assert.NotEqual(zone, zones.activeZoneIndex);
        FoodOnlyAroundTheCar();
    }

    [Fact]
    public void BotsWanderGoForFoodAndChase()
    {
        Game.ToMenu();
        Game.Play();
        var bots = Game.Bots;
        var scores = bots.Select(b => b.score).ToList();
        // Each bot's distance summed over 16 quarter-second runs (4 s); each must exceed 10 units,
        // so no bot stood still.
        var path = new float[bots.Count];
        for (int t = 0; t < 16; t++)
        {
            var at = bots.Select(b => b.transform.position).ToList();
            Game.Do("run 0.25");
            for (int i = 0; i < bots.Count; i++) path[i] += Vector3.Distance(at[i], bots[i].transform.position);
        }
        Assert.All(path, d => Assert.True(d > 10f));
        Assert.All(bots, b => Assert.Equal(b.botManager.level.ToString(), b.obj.tag));
        Assert.Contains(bots, b => b.score > scores[bots.IndexOf(b)]);
        Assert.Contains(bots, b => b.botManager is PassiveBot);
        Assert.Contains(bots, b => b.botManager is EasyBot);

        // A wanderer at the map's corner turns back inside.
        var bot = bots[0];
        bot.botManager = BotManager.getBot(BotLevel.Passive, bot);
        // Corner at +x, -y: the answer must point back with x no greater than 0 and y no less than
        // 0, and not be zero.
        bot.transform.position = new Vector3(46f, -46f);
        var dir = bot.botManager.calculate();
        Assert.True(dir.x <= 0f && dir.y >= 0f && dir != Vector3.zero);

        // A food seeker heads for a piece within its radius.
        bot.botManager = BotManager.getBot(BotLevel.Easy, bot);
        var food = Game.Foods().First(f => f.gameObject.activeInHierarchy);
        // Two units right of an active piece; the answer must aim within 1 degree at some piece
        // within 5 units.
        bot.transform.position = food.transform.position + new Vector3(2f, 0f);
        dir = bot.botManager.calculate();
        Assert.Contains(Game.Foods(), f => Vector3.Distance(f.transform.position, bot.transform.position) <= 5f
            && Game.Angle(dir, f.transform.position - bot.transform.position) < 1f);

        // A rescan that finds fewer pieces than the last one heads for what it finds, not for the last scan's big food.
        bot.botManager = BotManager.getBot(BotLevel.Easy, bot);
        var pieces = Game.Foods().Where(f => f.gameObject.activeInHierarchy).Take(6).ToList();
        // Five pieces scaled big are set 2 to 6 units above this point, far from the rest of the
        // food, and a sixth at (2, 300) from it.
        var far = new Vector3(200f, 200f);
        for (int i = 0; i < 5; i++)
        {
            pieces[i].transform.position = far + new Vector3(0f, i + 2f);
            pieces[i].transform.localScale = Vector3.one * Game.GM.foodSpawner.bigFoodScale;
        }
        pieces[5].transform.position = far + new Vector3(2f, 300f);
        bot.transform.position = far;
        // First scan from here sees the five big pieces; then the bot jumps 300 up, where only the
        // sixth piece is near, 2 units straight to its right.
        dir = bot.botManager.calculate();
        bot.transform.position = far + new Vector3(0f, 300f);
        // Up to 1000 calls for the rescan to happen; it must then head right, for the single
        // piece, not back to the big ones about 300 units away.
        for (int i = 0; i < 1000 && Game.Angle(dir, Vector3.right) > 1f; i++) dir = bot.botManager.calculate();
        Assert.True(Game.Angle(dir, Vector3.right) < 1f);

        // A hunter seeing the player ahead rushes at it with a boost; seeing only its trail, it does not.
        var me = Game.Me;
        var side = me.transform.rotation * Vector3.right;
        bot.botManager = BotManager.getBot(BotLevel.Medium, bot);
        bot.transform.rotation = me.transform.rotation * Quaternion.Euler(0f, 0f, 90f);
        // Side-on, 4 units right of the player's trail but not of the car: no boost.
        bot.transform.position = me.obj.transform.Find("TrailPos").position + side * 4f;
        Assert.NotEqual(1f, bot.botManager.calculate().z);
        // Four units right of the car itself: boost, aimed straight at it along minus side.
        bot.transform.position = me.transform.position + side * 4f;
        dir = bot.botManager.calculate();
        Assert.Equal(1f, dir.z);
        Assert.True(Game.Angle(new Vector3(dir.x, dir.y), -side) < 1f);
        // The player moved 3 units forward: the bot still boosts and aims at the new position.
        me.transform.position += me.transform.rotation * Vector3.up * 3f;
        dir = bot.botManager.calculate();
        Assert.Equal(1f, dir.z);
        Assert.True(Game.Angle(new Vector3(dir.x, dir.y), me.transform.position - bot.transform.position) < 1f);
    }
}
