/*
 * Holds every player by name, spawns the starting bots and, in Start, starts food spawning, the
 * scoreboard refresh and the game cycle before sizing the four walls around the map. Each physics
 * step it calls update on each non-null player. Each frame it places the crown marker toward the
 * current leader when that leader is far from the camera. Names are the dictionary keys, so
 * lookups by GameObject rely on the object's name matching the player's name, and getRandomName
 * picks bot names not yet taken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomManager : MonoBehaviour
{
  public Dictionary<string, Player> players;

  // Walls
  [Header("Walls")]
  public GameObject topWall;
  public GameObject botWall;
  public GameObject leftWall;
  public GameObject rightWall;

  // Crown
  [Header("Crown")]
  public GameObject crown;
  public GameObject crownArrow;

  public int maxPlayers = 10;
  public int minPlayers = 5;

  public float scoreboardRefreshDelay = 1;

  public float maxCrownDistance = 5;

  private void Start()
  {
    players = new Dictionary<string, Player>();

    // The int overload excludes the maximum, so with 5 and 10 between 5 and 9 bots are spawned.
    int randPlayers = UnityEngine.Random.Range(minPlayers, maxPlayers);
    for (int i = 0; i < randPlayers; i++)
    {
      SpawnBot(true);
    }

    // Food is instantiated after the bots, and the first scoreboard update follows both.
    GameManager.Instance.foodSpawner.InstantiateFood();
    GameManager.Instance.uiManager.UpdateScoreBoard();

    GameManager.Instance.StartCoroutine(GameManager.Instance.StartCycling());
    StartCoroutine(UpdateScoreBoard());

    // Covered walls max
    float wallSize = leftWall.GetComponent<SpriteRenderer>().size.x;
    float halfMapSize = GameManager.Instance.mapBounds;
    // Walls sit just outside the map with their centres half a wall beyond it. With mapBounds 50
    // and wallSize 2, middleWall is 51, the top and bottom walls span 100, and the side walls span
    // 104 so they also cover the corners.
    float middleWall = halfMapSize + wallSize / 2;
    float mapSize = halfMapSize * 2;

    // TOP | BOT
    float topBotSize = mapSize + 2 * wallSize;
    Tools.setY(topWall, middleWall);
    Tools.setScale(topWall, mapSize, wallSize);

    Tools.setY(botWall, -middleWall);
    Tools.setScale(botWall, mapSize, wallSize);

    // LEFT | RIGHT
    Tools.setX(leftWall, -middleWall);
    Tools.setScale(leftWall, wallSize, topBotSize);

    Tools.setX(rightWall, middleWall);
    Tools.setScale(rightWall, wallSize, topBotSize);
  }

  public void FixedUpdate()
  {
    foreach (var kv in players)
    {
      if (kv.Value == null)
        continue;
      kv.Value.update();
    }
  }

  public void Update()
  {
    UpdateFarCrownPosition();
  }

  public void UpdateFarCrownPosition()
  {
    Player player = GameManager.Instance.player;
    string firstName = GameManager.Instance.uiManager.previousFirstPlayer;
    // The crown is hidden when there is no local player, the game is not in progress, or the local
    // player is the leader; the activeSelf check skips redundant SetActive calls.
    if (player == null || GameManager.Instance.gameStatus != GameStatus.Playing || player.name == firstName)
    {
      if (!crown.activeSelf) return;
      crown.SetActive(false);
      return;
    }

    Vector3 playerPos = Camera.main.transform.position;
    playerPos.z = 0;

    Player firstPlayer = getPlayerFromName(firstName);
    if (firstPlayer == null)
    {
      if (!crown.activeSelf) return;
      crown.SetActive(false);
      return;
    }

    float dist = Vector3.Distance(playerPos, firstPlayer.obj.transform.position);

    float sizeRatio = 1.2f;

    // The crown stays hidden while the leader is within 1.2 times maxCrownDistance of the camera
    // centre, which is 6 units with the default of 5.
    if (dist < maxCrownDistance * sizeRatio)
    {
      if (!crown.active) return;
      crown.SetActive(false);
      return;
    }

    Vector3 diff = firstPlayer.obj.transform.position - playerPos;
    diff.Normalize();

    if (!crown.active) crown.SetActive(true);

    // Placed maxCrownDistance from the camera centre along the direction to the leader, with the
    // arrow turned to face that direction.
    crown.transform.position = playerPos + diff * maxCrownDistance;
    crownArrow.transform.rotation = Quaternion.Euler(0, 0, Tools.vector3ToAngle(diff));
  }

  public IEnumerator UpdateScoreBoard()
  {
    while (true)
    {
      // The wait comes first, so the refresh runs every scoreboardRefreshDelay seconds and is
      // skipped while the game is not playing.
      yield return new WaitForSeconds(scoreboardRefreshDelay);

      if (GameManager.Instance.gameStatus != GameStatus.Playing)
        continue;

      GameManager.Instance.uiManager.UpdateScoreBoard();
    }
  }

  public void SpawnBot(bool randomScore = false, bool capAtThridPos = false)
  {
    addPlayer(new Player(
      GameManager.Instance.playersHolder,
      true,
      randomScore,
      capAtThridPos));
  }

  public void addPlayer(Player p)
  {
    // Indexer assignment replaces any player already stored under the same name.
    players[p.name] = p;
  }

  public void removePlayer(Player p)
  {
    if (p == null) return;
    removePlayer(p.name);
  }

  public void removePlayer(string name)
  {
    if (players.ContainsKey(name))
    {
      // lose is called before the player leaves the dictionary; an unknown name only logs an
      // error.
      players[name].lose();
      players.Remove(name);
    }
    else
    {
      Debug.LogError("Player '" + name + "' not found !");
    }
  }

  public string getRandomName()
  {
    BotVars botVars = GameManager.Instance.botVars;

    // Once there are at least as many players as available names, a dash and a number from 0 to
    // 999 are appended. Names are redrawn until one matches no existing key.
    bool useIndex = botVars.botNames.Count <= players.Count;

    string name = "BOT";

    bool nameUsed = false;
    do
    {
      nameUsed = false;

      int index = UnityEngine.Random.Range(0, botVars.botNames.Count);
      name = botVars.botNames[index]
              + (useIndex ? "-" + UnityEngine.Random.Range(0, 1000) : string.Empty);

      foreach (string key in players.Keys)
      {
        if (key == name)
        {
          nameUsed = true;
          break;
        }
      }
    } while (nameUsed);

    return name;
  }
  public Player getPlayerFromName(string name)
  {
    if (players.ContainsKey(name))
    {
      return players[name];
    }
    return null;
  }

  public Player getPlayerFromGameObject(GameObject go)
  {
    return getPlayerFromName(go.name);
  }
}
