/*
 * Keeps a grid of food lists that matches the zone grid, spawns the starting food over the map and
 * recycles eaten food through a pool of disabled objects. InstantiateFood must run before
 * SpawnFood or Eat, because it builds the grid arrays, takes the zone manager and sets the map
 * bounds. SpawnFood takes food from the pool or creates it, files each piece under the zone that
 * contains it, and enables it only if that zone is flagged active. Eat removes food from its zone
 * list and then either pools or destroys it, while the zone manager flips the flags and toggles
 * each list.
 */
using System.Collections.Generic;
using UnityEngine;

public class FoodSpawner : MonoBehaviour
{
    public List<GameObject> prefabs;
    public GameObject foodHolder;

    public float foodMovingSpeed;
    public float foodMovingRadius;

    private ZoneManager zm;
    private int nbOfZones;
    /// <summary>
    /// Indexed [x, y] like the zone grid; a food spawned into a zone flagged false starts disabled.
    /// </summary>
    [HideInInspector] public bool[,] activeZones;
    /// <summary>
    /// Per-zone lists of live food, indexed the same way; each food's zoneX and zoneY must name the
    /// list it sits in, because Eat removes it from that list.
    /// </summary>
    public List<Food>[,] active;

    private float bounds = 0;

    public int nbOfFood = 1000;
    [Range(0, 1)] public float bigFoodChance = 0.1f;

    public int foodScore = 1;
    public int bigFoodScore = 10;

    public float foodScale = 0.5f;
    public float bigFoodScale = 1.5f;

    /// <summary>
    /// Pool of disabled food; SpawnFood takes from its front and Eat refills it with persistent
    /// food.
    /// </summary>
    private List<Food> inactive = new List<Food>();

    public void InstantiateFood()
    {
        // Set once to 95% of the map bounds, so 50 becomes 47.5, which keeps random food inside
        // the walls.
        if (bounds == 0)
        {
            bounds = GameManager.Instance.mapBounds * 0.95f;
        }

        zm = GameManager.Instance.zoneManager;
        nbOfZones = zm.nbOfZonesPerLine;

        activeZones = new bool[nbOfZones, nbOfZones];
        active = new List<Food>[nbOfZones, nbOfZones];

        for (int i = 0; i < nbOfZones; i++)
        {
            for (int j = 0; j < nbOfZones; j++)
            {
                active[i, j] = new List<Food>();
                // Every zone starts active, so all the starting food is enabled until the zone
                // manager first updates.
                activeZones[i, j] = true;
            }
        }

        for (int i = 0; i < nbOfFood; i++)
        {
            Vector3 pos = new Vector3(Random.Range(-bounds, bounds), Random.Range(-bounds, bounds), 0);

            GameObject go = Instantiate(
                prefabs[Random.Range(0, prefabs.Count)],
                pos,
                Quaternion.Euler(0, 0, Random.Range(0f, 360f)));

            go.transform.parent = foodHolder.transform;

            Food f = go.GetComponent<Food>();
            bool isBig = Random.Range(0f, 1f) <= bigFoodChance;
            f.setBig(isBig, this);

            Vector2 zone = zm.getZoneContaining(pos);
            f.zoneX = (int)zone.x;
            f.zoneY = (int)zone.y;
            active[(int)zone.x, (int)zone.y].Add(f);
        }

        // Prefills the pool with a tenth of nbOfFood, so 100 objects for 1000, placed at the
        // origin and disabled.
        for (int i = 0; i < nbOfFood / 10; i++)
        {
            GameObject go = Instantiate(
                prefabs[Random.Range(0, prefabs.Count)],
                Vector3.zero,
                Quaternion.Euler(0, 0, Random.Range(0f, 360f)));

            go.transform.parent = foodHolder.transform;

            Food f = go.GetComponent<Food>();
            f.gameObject.SetActive(false);

            inactive.Add(f);
        }
    }

    /**
    * @param position Si la position = 0, alors la nourriture va apparaître dans la map de manière random.
    * @param size 1 = big, 0 = médium , -1 = small
    */
    public void SpawnFood(Vector3 position = new Vector3(), int size = 0)
    {
        bool isBig;
        if (size < 0)
            isBig = false;
        else if (size > 0)
            isBig = true;
        else
            isBig = Random.Range(0f, 1f) <= bigFoodChance;

        Food f;
        if (inactive.Count > 0)
        {
            f = inactive[0];
            inactive.RemoveAt(0);
        }
        else
        {
            GameObject go = Instantiate(
                prefabs[Random.Range(0, prefabs.Count)],
                Vector3.zero,
                Quaternion.Euler(0, 0, Random.Range(0f, 360f)));

            go.transform.parent = foodHolder.transform;

            f = go.GetComponent<Food>();
            // Food created beyond the pool is flagged non-persistent, so Eat destroys it instead
            // of growing the pool.
            f.isPersistent = false;
        }

        f.setBig(isBig, this);

        // The zero vector is the marker for a random spot, so a request for exactly the origin is
        // also placed at random.
        bool randomPos = position == new Vector3();
        Vector3 foodPos = randomPos ?
            new Vector3(
                Random.Range(-bounds, bounds),
                Random.Range(-bounds, bounds),
                0) :
            position;

        f.gameObject.transform.position = foodPos;
        // A reused food may still carry a mover from its last spawn, so the mover is removed
        // before the food is placed.
        if (f.mover != null)
        {
            FoodMover fm = f.mover;
            f.mover = null;
            Destroy(fm);
        }

        Vector2 zone = zm.getZoneContaining(foodPos);
        f.zoneX = (int)zone.x;
        f.zoneY = (int)zone.y;
        active[(int)zone.x, (int)zone.y].Add(f);

        bool isActive = activeZones[(int)zone.x, (int)zone.y];

        f.gameObject.SetActive(isActive);

        // Food given a position is scattered up to foodMovingRadius in a random direction and
        // clamped to the bounds. In an active zone a FoodMover carries it there; otherwise it
        // jumps at once. Its zone stays the one holding foodPos, not the destination.
        if (!randomPos)
        {
            Vector3 randomDir = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
            Vector3 dir = randomDir.normalized;

            Vector3 dest = f.transform.position + dir * Random.Range(0, foodMovingRadius);
            dest.x = Mathf.Clamp(dest.x, -bounds, bounds);
            dest.y = Mathf.Clamp(dest.y, -bounds, bounds);

            if (isActive)
            {
                FoodMover fm = f.gameObject.AddComponent(typeof(FoodMover)) as FoodMover;
                fm.target = dest;
                f.mover = fm;
            }
            else
            {
                f.transform.position = dest;
            }
        }
    }

    public void Eat(Food f)
    {
        active[f.zoneX, f.zoneY].Remove(f);

        if (!f.isPersistent)
        {
            Destroy(f.gameObject);
            return;
        }

        f.gameObject.SetActive(false);
        inactive.Add(f);
    }
}
