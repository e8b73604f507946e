/*
 * Maps a float to a difficulty through firstLaw and picks a random pattern scene of that
 * difficulty. The scene is loaded at the position of the object tagged "End", and that marker is
 * destroyed. With no marker, the scene loads at the origin.
 */
using PeldeLix.Tools.Unity;
using RSG;
using UnityEngine;

namespace PeldeLix.Module.PatternSpawner
{
	public class PatternSpawerManager : MonoBehaviour
	{
		[SerializeField] internal PatternLister patterns;
		[SerializeField] internal LAW_TYPE selectedLaw;
		[SerializeField] internal FirstLaw firstLaw;

		public SceneField GetFristLawPattern(float value)
		{
			var diff = firstLaw.GetRandomDifficulty(value);
			foreach(var l in patterns.Levels)
			{
				if(l.Difficulty == diff)
				{
					return l.GetRandomPattern();
				}
			}
			return null;
		}

		public IPromise<bool> SpawnFirstLawPattern(float value)
		{
			var p = GetFristLawPattern(value);
			if(p == null)
			{
				// When no level matches the difficulty, the caller gets a rejected promise and no
				// scene is loaded.
				return Promise<bool>.Rejected(new System.Exception("No Pattern founded."));
			}
			var obj = GameObject.FindWithTag("End");
			Vector3 pos = Vector3.zero;
			if(obj != null)
			{
				pos = obj.transform.position;
				Destroy(obj);
			} else
			{
				Debug.LogWarning("No GameObject With End was founded.");
			}
            return ASceneController.LoadSceneAsync(p, pos);
		}

	}
}
