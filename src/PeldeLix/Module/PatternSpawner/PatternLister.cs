/*
 * Asset that groups pattern scenes by difficulty. A lookup takes the first level whose Difficulty
 * matches and returns a random scene from it. It returns null when no level matches or that level
 * has no patterns.
 */
using PeldeLix.Tools.Unity;
using RSG;
using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Module.PatternSpawner
{
	public class PatternLister : ScriptableObject
	{
		[SerializeField] internal List<PatternLevelList> Levels;

		internal SceneField GetRandomPatternBy(int difficulty)
		{
			foreach(var l in Levels)
			{
				if(l.Difficulty == difficulty)
				{
					return l.GetRandomPattern();
				}
			}
			return null;
		}

	}

	[System.Serializable]
	internal class PatternLevelList
	{
		[SerializeField] internal int Difficulty;
		[SerializeField] internal List<SceneField> Patterns;

		internal SceneField GetRandomPattern()
		{
			if (Patterns.Count == 0) return null;
			// The int overload of Random.Range excludes its upper bound, so any index from 0 to
			// Count-1 can be picked.
			return Patterns[Random.Range(0, Patterns.Count)];
		}
	}
}
