/*
 * Slides the food toward target at the spawner's speed each physics step, then clears the Food's
 * mover link and removes this component once it arrives.
 */
using UnityEngine;

public class FoodMover : MonoBehaviour
{
    private Transform t;
    private float speed;

    public Vector3 target;

    public void Start()
    {
        t = gameObject.transform;
        speed = GameManager.Instance.foodSpawner.foodMovingSpeed;
    }

    void FixedUpdate()
    {
        t.position = Vector3.MoveTowards(t.position, target, speed * Time.deltaTime);

        if (t.position == target)
        {
            GetComponent<Food>().mover = null;
            Destroy(this);
        }
    }
}
