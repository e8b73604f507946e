/*
 * Checks the game from start-up: splash progress, the menu and a tutorial shown only on the first
 * visit, bots and food placement, and the camera moving between cars. It also checks the saved
 * player name and driving with steering drift and boost. CarAtCamera finds the player under the
 * camera, Travel measures distance moved during a run command, and Drift measures how far the car
 * body is turned from its heading. Tests use Game.Restart to check what persists between runs.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameStartTests
{
    public GameStartTests() { Game.Fresh(); }

    /// <summary>
    /// Only x and y are compared, so the camera's depth does not matter. Single throws unless
    /// exactly one player lies within 0.01 units.
    /// </summary>
    static string CarAtCamera()
    {
        var at = Camera.main.transform.position;
        return Game.GM.roomManager.players.Values.Single(p => Mathf.Abs(p.transform.position.x - at.x) + Mathf.Abs(p.transform.position.y - at.y) < 0.01f).name;
    }

    [Fact]
    public void SplashCountsToTheMenu_TutorialOnTheFirstVisitOnly_BotsAndFoodSpread_CameraMovesBetweenCars()
    {
        var percent = Game.Text<Text>("Percentage");
        var shown = new List<int>();
        List<Food> food = null;
        // The first pass always runs, and the loop then continues while the splash lasts, capped
        // at 30 passes of 0.1 s. The ?? keeps the first food list read, taken during the splash.
        for (int i = 0; i < 30 && (i == 0 || Game.GM.gameStatus == GameStatus.Splash); i++)
        {
            Game.Do("run 0.1");
            shown.Add(int.Parse(percent.text.TrimEnd('%')));
            food = food ?? Game.Foods();
        }
        // The steps as the scene holds them: 50% at about 0.7 s, 100% at about 1.95 s.
        Assert.InRange(shown.Count, 19, 21);
        Assert.Equal(shown.OrderBy(v => v), shown);
        Assert.Contains(shown, v => v > 0 && v < 50);
        Assert.Contains(shown, v => v > 50 && v < 100);
        Assert.Equal(100, shown.Last());
        Assert.Equal(GameStatus.Menu, Game.GM.gameStatus);
        var ui = Game.GM.uiManager;
        Assert.False(ui.SplashCanvas.activeSelf);
        Assert.True(ui.MenuCanvas.activeSelf && ui.tutorialCanvas.activeSelf);

        var bots = Game.Bots;
        // Bots number 5 to 9, stay within ±50 on both axes and have distinct names.
        Assert.InRange(bots.Count, 5, 9);
        Assert.All(bots, b => Assert.True(Mathf.Abs(b.transform.position.x) <= 50f && Mathf.Abs(b.transform.position.y) <= 50f));
        Assert.Equal(bots.Count, bots.Select(b => b.name).Distinct().Count());
        // A piece touched by two colliders of one car in the same step is eaten twice and comes back twice.
        Assert.InRange(food.Count, Game.GM.foodSpawner.nbOfFood, Game.GM.foodSpawner.nbOfFood + 20);
        Assert.All(food, f => Assert.True(Mathf.Abs(f.transform.position.x) <= 47.5f && Mathf.Abs(f.transform.position.y) <= 47.5f));
        Assert.True(food.Select(f => f.transform.position.x).Distinct().Count() > 900);

        // With no input, the camera sits on another car 2.1 s later.
        var first = CarAtCamera();
        Game.Do("run 2.1");
        Assert.NotEqual(first, CarAtCamera());

        Game.Do("tap CloseTutorial", "tap Shop", "tap Back");
        Assert.Equal(GameStatus.Menu, Game.GM.gameStatus);
        // The tutorial stays closed after a restart, so closing it is saved.
        Assert.False(ui.tutorialCanvas.activeSelf);
        Game.Restart();
        Game.Do("run 2.5");
        Assert.True(Game.GM.uiManager.MenuCanvas.activeSelf);
        Assert.False(Game.GM.uiManager.tutorialCanvas.activeSelf);

        // One step below 100%, as the editor's validation leaves it, still ends the splash.
        Game.Restart();
        // OnValidate is non-public, so it is called by reflection after the scene's step list is
        // replaced with one step.
        var splash = MainScene.Find("SplashScreenManager").GetComponent<SplashScreenManager>();
        splash.steps = new List<SplashScreenManager.LoadingStep> { new SplashScreenManager.LoadingStep(0.2f, 0.5f, 0.5f) };
        typeof(SplashScreenManager).GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(splash, null);
        Game.Do("run 1");
        Assert.Equal(GameStatus.Menu, Game.GM.gameStatus);
    }

    [Fact]
    public void ATypedNameIsSavedAndShownOnTheCarAndInTheField_AnEmptyFieldGivesPlayer()
    {
        Game.ToMenu();
        // The typed name goes to the player and its name label, and after a restart it is back in
        // the input field.
        Game.Do("type Bob", "tap Play");
        Assert.Equal("Bob", Game.Me.name);
        Assert.Equal("Bob", Game.Me.obj.transform.Find("UI/Name").GetComponent<TextMeshPro>().text);
        Game.Restart();
        Game.ToMenu();
        Assert.Equal("Bob", Game.GM.uiManager.nameInput.text);

        // An empty name drives as "Player", but the field keeps the empty text after a restart.
        Game.Do("type ", "tap Play");
        Assert.Equal("Player", Game.Me.name);
        Game.Restart();
        Game.ToMenu();
        Assert.Equal("", Game.GM.uiManager.nameInput.text);
        Game.Do("tap Play");
        Assert.Equal("Player", Game.Me.obj.transform.Find("UI/Name").GetComponent<TextMeshPro>().text);
    }

    /// <summary>
    /// This is straight-line distance from start to end, so dividing by the run time gives an
    /// average speed that undercounts on a curved path.
    /// </summary>
    static float Travel(string run)
    {
        var from = Game.Me.transform.position;
        Game.Do(run);
        return Vector3.Distance(from, Game.Me.transform.position);
    }

    /// <summary>
    /// Angle in degrees between the body's rotation and a z rotation pointing along carDirection.
    /// </summary>
    static float Drift()
    {
        return Quaternion.Angle(Game.Me.transform.rotation, Quaternion.Euler(0f, 0f, Tools.vector3ToAngle(Game.Me.carDirection)));
    }

    [Fact]
    public void PlayDrivesTheSelectedCar_TheStickSteersWithDrift_BoostSpeedsUpThenTheBarRefills()
    {
        Game.ToMenu();
        Game.Do("tap Play", "run 0.1");
        Assert.Equal(GameStatus.Playing, Game.GM.gameStatus);
        Assert.True(Game.GM.uiManager.GameCanvas.activeSelf && !Game.GM.uiManager.MenuCanvas.activeSelf);
        // The selected car is the first one (Car1, without windows).
        Assert.Null(Game.Me.obj.transform.Find("WindowsPos"));
        Assert.Equal(Game.Me.name, CarAtCamera());

        // Steer sideways, toward the middle: the body turns ahead of the heading and the car slows down.
        Assert.Equal(Vector3.up, Game.Me.carDirection);
        // side is chosen opposite to the car's x, so the stick steers toward x = 0.
        float side = Game.Me.transform.position.x > 0f ? -1f : 1f;
        // The baseline speed is taken before steering. After 0.1 s of stick the drift is over 10°
        // and the speed drops by more than 0.5. After 1 s more, the heading is within about 8° of
        // sideways (x·side > 0.99), the drift is under 1° and the speed is back to the baseline
        // within one decimal.
        var speed = Travel("run 0.1") / 0.1f;
        Game.Do("stick " + side + " 0");
        Game.Do("run 0.1");
        Assert.True(Drift() > 10f, "drift " + Drift());
        Assert.True(Travel("run 0.1") / 0.1f < speed - 0.5f);
        Game.Do("run 1");
        Assert.True(Game.Me.carDirection.x * side > 0.99f);
        Assert.True(Drift() < 1f);
        Assert.Equal(speed, Travel("run 0.5") / 0.5f, 1);

        var bar = Game.GM.uiManager.BoostButtonImage;
        // The bar starts full. Boosting gives over 1.8 times the speed and drains the bar below
        // 0.1.
        Assert.Equal(1f, bar.fillAmount);
        Game.Do("boost");
        Assert.True(Travel("run 0.5") / 0.5f > speed * 1.8f);
        Assert.True(bar.fillAmount < 0.1f);
        // During the cooldown a boost does nothing; the bar refills over it.
        Game.Do("run 0.3", "boost");
        // At 1.3 s after the boost the bar is between 0.3 and 0.6, and at 2.6 s it is full again,
        // so a boost works once more.
        Assert.True(Travel("run 0.5") / 0.5f < speed * 1.05f);
        Assert.InRange(bar.fillAmount, 0.3f, 0.6f);
        Game.Do("run 1.3");
        Assert.Equal(1f, bar.fillAmount);
        Game.Do("boost");
        Assert.True(Travel("run 0.3") / 0.3f > speed * 1.8f);
    }
}
