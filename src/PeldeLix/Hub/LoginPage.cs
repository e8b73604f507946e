/*
 * Profile page with no behavior beyond the base page.
 */
using PeldeLix.API;
using UnityEngine;

namespace PeldeLix.Hub
{
	public class LoginPage : AbstractPage
	{
		public override string Name => "Profile";
	}
}
