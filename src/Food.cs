/*
 * Food item that records its map zone, an optional mover and a size-based point value; eating it
 * removes it through the spawner and, when persistent, spawns a replacement.
 */
using UnityEngine;

public class Food : MonoBehaviour
{
    public int zoneX;
    public int zoneY;
    public FoodMover mover;
    public bool isPersistent = true;
    
    public bool isBig { get; private set; }
    public int points { get; private set; }

    public void setBig(bool big, FoodSpawner spawner)
    {
        isBig = big;
        Tools.setScale(gameObject, big ? spawner.bigFoodScale : spawner.foodScale);
        points = big ? spawner.bigFoodScore : spawner.foodScore;
    }

    public void Eat()
    {
        GameManager.Instance.foodSpawner.Eat(this);
        if(isPersistent) GameManager.Instance.foodSpawner.SpawnFood();
    }
}
