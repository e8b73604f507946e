/*
 * Leaderboard page with two tabs: global (index 0) and friends (index 1). Each load asks for a
 * tab's next page starting from that tab's stored LastPageIndex. It then stores the response,
 * updates the user's row and adds the rows through that tab's controller. LazyLoading asks for one
 * more page. Loading blocks overlapping requests, and EndRanks stops all further loads once an
 * empty page arrives.
 */
using PeldeLix.Hub.Rank;
using PeldeLix.Module.Invoke;
using PeldeLix.Module.Rank;
using PeldeLix.Tools.Extensions;
using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Hub
{
	public class RankPage : AbstractPage
	{
		public override string Name => "Ranks";

		[SerializeField]
		private List<TabController> tabs;

		[SerializeField]
		private List<HUBButton> buttons;

		[SerializeField]
		private YourController YourLine;


		private RankResponse[] ranks;
		private int currentIndex = 0;
		private bool EndRanks = false;
		private bool Loading = false;
		private void OnEnable()
		{
			LoadNewRanks();
		}

		void LoadNewRanks(int index = -1)
		{
			if (Loading || EndRanks)
				return;

			// -1 selects the current tab.
			int idx = index == -1 ? currentIndex : index;
			string lastPageIndex = null;

			if (ranks == null)
			{
				ranks = new RankResponse[2];
			}
			else
			{
				// The first request for a tab sends a null page index.
				lastPageIndex = ranks[idx] == null ? null : ranks[idx].LastPageIndex;
			}
			var promise = idx == 0 ? Ranks.GetGlobalRanks(pageIndex: lastPageIndex) : Ranks.GetFriendsRanks(pageIndex: lastPageIndex);

			Loading = true;
			promise.ThenInMainThread((res) =>
				{
					if (ranks == null)
					{
						ranks = new RankResponse[2];
					}
					ranks[idx] = res;

					YourLine.Init(res);
					EndRanks |= res.RankList.Count == 0;

					Sequence.Create().AddMethod(tabs[idx].FillWithRanks(res)).AddMethod(()=>
					{
						Loader.SetActive(false);
						// Loading clears only after all rows have been added, so lazy loads made
						// while rows are still being filled are ignored.
						Loading = false;
					}).Run();

					
				}).Catch((err) => { Debug.LogError(err); Loading = false; });
		}

		protected override void AfterInit()
		{
			Loader.SetActive(true);
			ReloadTabs();
			UpdateButtons();
		}

		public void SwitchTab(int index)
		{
			if (currentIndex == index)
				return;
			currentIndex = index;
			ReloadTabs();
			UpdateButtons();
		}

		void ReloadTabs()
		{
			foreach (var tab in tabs)
			{
				tab.gameObject.SetActive(false);
			}
			tabs[currentIndex].gameObject.SetActive(true);

			// A tab that has already loaded is shown from its existing rows without a new request.
			if (ranks == null || ranks[currentIndex] == null)
				LoadNewRanks();
			else
				Loader.SetActive(false);
		}

		void UpdateButtons()
		{
			for (int i = 0; i < buttons.Count; i++)
				buttons[i].SetValue(i == currentIndex);
		}

		public void LazyLoading()
		{
			LoadNewRanks();
		}
	}
}
