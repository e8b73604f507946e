/*
 * Splits a square area slightly larger than the map into a grid of zone objects and tracks the 3
 * by 3 block of zones around the player as active. The grid is built lazily on the first
 * getZoneContaining or UpdateActiveZone call. UpdateActiveZone enables only the zone object that
 * contains the position and records the corners of the active block for isInZoneRange. It also
 * updates the food spawner's per-zone flags and that zone's food, trimming crowded zones as they
 * wake up.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoneManager : MonoBehaviour
{
  public Transform holder;
  public GameObject zonePrefab;

  public int nbOfZonesPerLine = 6;
  public GameObject[,] zones;

  private float mapSize;
  private float zoneSize;
  public Vector2 activeZoneIndex;

  private Vector2 activeBotLeftPosition;
  private Vector2 activetopRightPosition;

  private int averageFoodPerZone;

  void initVars()
  {
    // The grid spans 2.1 times mapBounds, so with 50 the side is 105 and each of 6 zones is 17.5
    // wide.
    mapSize = GameManager.Instance.mapBounds * 2.1f;
    zoneSize = mapSize / nbOfZonesPerLine;

    // Average food per zone plus one: 1000 food over 36 zones gives 27, plus 1 makes 28.
    averageFoodPerZone = (int)((float)GameManager.Instance.foodSpawner.nbOfFood / (nbOfZonesPerLine * nbOfZonesPerLine)) + 1;

    zones = new GameObject[nbOfZonesPerLine, nbOfZonesPerLine];

    for (int i = 0; i < nbOfZonesPerLine; i++)
    {
      for (int j = 0; j < nbOfZonesPerLine; j++)
      {
        zones[i, j] = createZone(i, j);
      }
    }
  }

  public bool isZoneActive(int x, int y)
  {
    // Check the map boundaries.
    if (x < 0 || x >= nbOfZonesPerLine || y < 0 || y >= nbOfZonesPerLine)
    {
      return false;
    }

    int activeX = (int)activeZoneIndex.x;
    int activeY = (int)activeZoneIndex.y;

    // True for the 3 by 3 block centred on the active zone, limited to the grid.
    return x >= activeX - 1 && x <= activeX + 1 && y >= activeY - 1 && y <= activeY + 1;
  }

  public Vector2 getZoneContaining(Vector3 pos)
  {
    if (mapSize == 0)
    {
      initVars();
    }
    // Shifts the position so the grid's corner sits at zero before dividing. With a zone size of
    // 17.5, (0, 0) becomes (52.5, 52.5) and lands in zone (3, 3). The result is not clamped.
    pos += new Vector3(mapSize / 2, mapSize / 2);

    int x = (int)(pos.x / zoneSize);
    int y = (int)(pos.y / zoneSize);

    return new Vector2(x, y);
  }

  public void UpdateActiveZone(Vector3 pos)
  {
    // Lazy init !
    if (mapSize == 0)
    {
      initVars();
    }

    // Find the containing zone indexes.
    Vector2 playerZone = getZoneContaining(pos);
    int playerX = (int)playerZone.x;
    int playerY = (int)playerZone.y;

    // Make all zones inactive, except the containing one.
    activeZoneIndex = new Vector2(playerX, playerY);
    for (int i = 0; i < nbOfZonesPerLine; i++)
      for (int j = 0; j < nbOfZonesPerLine; j++)
        zones[i, j].SetActive(playerX == i && playerY == j);

    Vector3 diff = new Vector3(zoneSize / 2, zoneSize / 2);

    // Get the bot left zone, and set its pos.
    int minX = Mathf.Max(playerX - 1, 0);
    int minY = Mathf.Max(playerY - 1, 0);
    GameObject botLeftZone = zones[minX, minY];
    // A zone centre minus or plus half a zone gives the outer corner of the active block.
    activeBotLeftPosition = botLeftZone.transform.position - diff;

    // Get the top right zone, and set its pos.
    int maxX = Mathf.Min(playerX + 1, nbOfZonesPerLine - 1);
    int maxY = Mathf.Min(playerY + 1, nbOfZonesPerLine - 1);
    GameObject topRightZone = zones[maxX, maxY];
    activetopRightPosition = topRightZone.transform.position + diff;

    GameVars gameVars = GameManager.Instance.gameVars;
    FoodSpawner foodSpawner = GameManager.Instance.foodSpawner;

    for (int i = 0; i < nbOfZonesPerLine; i++)
    {
      for (int j = 0; j < nbOfZonesPerLine; j++)
      {
        bool isActiveZone = isZoneActive(i, j);
        // Only zones whose active state changed are touched.
        if (isActiveZone == foodSpawner.activeZones[i, j])
          continue;

        foodSpawner.activeZones[i, j] = isActiveZone;

        List<Food> foods = foodSpawner.active[i, j];

        int foodToDestroy = 0;
        // A zone holding more than twice the average loses a share set by
        // percentageOfFoodToDestroyInInactiveZone, capped so the average remains. With 100 foods,
        // an average of 28 and 0.5, that is min(50, 72) = 50. The food is destroyed only when the
        // zone is activated.
        if (foods.Count > averageFoodPerZone * 2)
        {
          foodToDestroy = (int)(foods.Count * gameVars.percentageOfFoodToDestroyInInactiveZone);
          foodToDestroy = Mathf.Max(0, Mathf.Min(foodToDestroy, foods.Count - averageFoodPerZone));
        }

        // Disable all foods
        for (int k = 0; k < foods.Count; k++)
        {
          if (isActiveZone && k < foodToDestroy)
          {
            // Si on veut active la zone et qu'il reste de la place
            Destroy(foods[k].gameObject);
          }
          else
          {
            foods[k].gameObject.SetActive(isActiveZone);
          } 
        }

        if (isActiveZone)
        {
          // Drops the destroyed entries, which are the first foodToDestroy items of the list.
          foods.RemoveRange(0, foodToDestroy);
        }
      }
    }
  }

  public bool isInZoneRange(Vector3 pos)
  {
    bool leftOfMinX = pos.x < activeBotLeftPosition.x;
    bool rightOfMaxX = pos.x > activetopRightPosition.x;
    bool BelowOfMinY = pos.y < activeBotLeftPosition.y;
    bool aboveOfMaxY = pos.y > activetopRightPosition.y;
    // Points on an edge count as inside.
    bool res = leftOfMinX || rightOfMaxX || BelowOfMinY || aboveOfMaxY;
    return !res;
  }

  GameObject createZone(int i, int j)
  {
    Vector2 position = Vector2.zero;
    // Centre of cell i: with a side of 105 and zones of 17.5, cell 0 sits at -43.75.
    position.x = (-mapSize / 2) + (i + 0.5f) * zoneSize;
    position.y = (-mapSize / 2) + (j + 0.5f) * zoneSize;

    GameObject zone = Instantiate(zonePrefab, position, Quaternion.identity);
    zone.transform.parent = holder;

    BoxCollider2D col = zone.GetComponent<BoxCollider2D>();
    col.size = new Vector2(zoneSize, zoneSize);

    zone.name = "Zone [" + i + ", " + j + "]";

    return zone;
  }
}
