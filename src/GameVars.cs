/*
 * Asset created from the editor's menu, holding one fraction-valued game setting.
 */
using UnityEngine;


[CreateAssetMenuAttribute(menuName = "GameVars", order = 1)]
public class GameVars : ScriptableObject {

    public float percentageOfFoodToDestroyInInactiveZone = 0.2f;


}
