using UnityEngine;

namespace PeldeLix.Module.PatternSpawner
{
	public enum LAW_TYPE
	{
		FIRST_LAW
	}

	/// <summary>
	/// Laplace's first law: the difficulty is drawn around the value, near it most often, farther
	/// away the less the smaller Scale is.
	/// </summary>
	[System.Serializable]
	public class FirstLaw
	{
		[SerializeField] internal float Scale = 1f;

		public int GetRandomDifficulty(float value)
		{
			// Inverse of the Laplace distribution for u in (-0.5, 0.5); Scale 0 gives the value
			// rounded.
			float u = Mathf.Clamp(Random.Range(-0.5f, 0.5f), -0.499f, 0.499f);
			double noise = -Scale * System.Math.Sign(u) * System.Math.Log(1 - 2 * System.Math.Abs(u));
			return (int)System.Math.Round(value + noise);
		}
	}
}
