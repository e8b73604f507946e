/*
 * Fills one leaderboard tab as a coroutine and yields one frame per row. On the first fill the
 * first three ranks go into the podium slots. Later calls for further pages add every entry as a
 * list row.
 */
using PeldeLix.Module.Rank;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Hub.Rank
{
	public class TabController : MonoBehaviour
	{
		[SerializeField]
		private List<PodiumElement> podiums;

		[SerializeField]
		private RankLine RankLinePrefab;

		[SerializeField]
		private Transform List;

		private RankResponse _response = null;
		public IEnumerator FillWithRanks(RankResponse response)
		{
			int i = 0;
			var wait = new WaitForEndOfFrame();
			if (_response == null)
			{
				foreach (var podium in podiums)
				{
					podium.gameObject.SetActive(false);
				}
				// Podium slots past the number of ranks stay hidden, and i keeps its value so the
				// list starts after the podium entries.
				for (; i < 3 && i < response.RankList.Count; i++)
				{
					podiums[i].gameObject.SetActive(true);
					podiums[i].Init(response.RankList[i]);
					yield return wait;
				}
			}
			RankLine last = null;
			for (; i < response.RankList.Count; i++)
			{
				last = Instantiate(RankLinePrefab, Vector3.zero, Quaternion.identity, List);
				last.Init(response.RankList[i]);
				yield return wait;
				var pos = last.transform.localPosition;
				pos.z = 0;
				last.transform.localPosition = pos;
			}
			if( last != null)
			{
				last.gameObject.SetActive(false);
				yield return new WaitForEndOfFrame();
				last.gameObject.SetActive(true);
				yield return new WaitForEndOfFrame();
			}
			// Storing the response marks the podium as filled, so later pages skip it.
			_response = response;
		}
	}
}
