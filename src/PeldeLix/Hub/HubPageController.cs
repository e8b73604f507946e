/*
 * Switches the hub's pages. On Start it shows the loader, sets up translation and waits for the
 * SDK to initialize. It then initializes every page and shows the page at IndexPage, and
 * SwitchPage changes that index and refreshes both the pages and the button tints.
 */
using System.Collections.Generic;
using UnityEngine;
using PeldeLix.API;
using PeldeLix.Module.Language;

namespace PeldeLix.Hub
{
	public class HubPageController : MonoBehaviour
	{
		/// <summary>
		/// Static, so all controller instances share the selected page index.
		/// </summary>
		public static int IndexPage = 0;

		[SerializeField]
		private Animator HubRootAnimator;

		[SerializeField]
		private List<AbstractPage> pages;

		[SerializeField]
		private List<HUBButton> buttons;

		[SerializeField]
		private GameObject Loader;

		void Start()
		{
			Loader.SetActive(true);
			LocalizedTranslate.Init(null, "Translation.json");
			SDK.Instance.Init().Then((res) => {
				foreach (var page in pages)
				{
					page.Init(this);
				}
				// Only the pages are updated here, so the button tints stay unset until the first
				// SwitchPage.
				UpdatePage();
			});
		}


		void UpdateHUB()
		{
			UpdatePage();
			UpdateButtons();
		}

	
		public void SwitchPage(int i)
		{
			IndexPage = i;
			UpdateHUB();
		}

		void UpdateButtons()
		{
			for (int i = 0; i < buttons.Count; i++)
				buttons[i].SetValue(i == IndexPage);
		}

		void UpdatePage()
		{
			for (int i = 0; i < pages.Count; i++)
			{
				if(i == IndexPage)
				{
					pages[i].gameObject.SetActive(true);
				}
				else if (pages[i].gameObject.activeSelf)
				{
					pages[i].gameObject.SetActive(false);
				}
			}
		}
	}
}
