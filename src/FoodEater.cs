/*
 * On a trigger with a Bonus-tagged collider, adds that Food's points to this object's player and
 * calls its Eat.
 */
using UnityEngine;

public class FoodEater : MonoBehaviour {

    Player player;
	void Start () {
		player = GameManager.Instance.roomManager.getPlayerFromGameObject(gameObject);
	}
	
	public void OnTriggerEnter2D (Collider2D other) {
		if (player == null)
			return;

		if (other.CompareTag("Bonus")) {
            var food = other.gameObject.GetComponent<Food>();
			player.increaseScore(food.points);
			food.Eat();
		}
	}

}
