/*
 * Tints a tab button to show whether it is selected, and the label text uses the same colors as
 * the icon.
 */
using PeldeLix.Module.Invoke;
using UnityEngine;
using UnityEngine.UI;

namespace PeldeLix.Hub
{
	public class HUBButton : MonoBehaviour
	{
		[SerializeField]
		private Image icon;

		[SerializeField]
		private Image button;

		[SerializeField]
		private Text text;

		[SerializeField]
		private Color ButtonSelect;
		[SerializeField]
		private Color ButtonUnSelect;
		[SerializeField]
		private Color IconSelect;
		[SerializeField]
		private Color IconUnSelect;

		public void SetValue(bool val)
		{
			// The background image is required, while icon and text are optional and null-checked.
			button.color = val ? ButtonSelect : ButtonUnSelect;
			if (icon != null)
				icon.color = val ? IconSelect : IconUnSelect;
			if (text != null)
				text.color = val ? IconSelect : IconUnSelect;
		}
	}
}
