/*
 * Base for hub pages: the controller calls Init once with itself, which stores the controller and
 * then runs the AfterInit hook that subclasses override.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using PeldeLix.API;
using PeldeLix.Tools.Extensions;

namespace PeldeLix.Hub
{
	public abstract class AbstractPage : MonoBehaviour
	{
		protected HubPageController pageController;

		[SerializeField]
		protected GameObject Loader;

		public abstract string Name { get; }

		public void Init(HubPageController controller)
		{
			pageController = controller;
			AfterInit();
		}

		protected virtual void AfterInit() { }

	}
}
