/*
 * Makes the line clickable, adding a Button when the object lacks one, and routes each click to
 * CallbackOnClick.
 */
using PeldeLix.Module.ShopOnline;
using RSG;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PeldeLix.Tools.Shop.Unity
{
    public partial class ShopLine : MonoBehaviour
    {
        private bool alreadyClicked;

        private void Start()
        {
            var btn = GetComponent<Button>();
            if (btn == null) btn = gameObject.AddComponent<Button>();
            btn.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            // Clicks stay blocked until CallbackOnClick resolves or rejects.
            if (alreadyClicked) return;
            alreadyClicked = true;
            // Both the success path and the failure path clear the flag, so a rejected callback
            // does not lock the line.
            CallbackOnClick().Then(res => {
                alreadyClicked = false;
            }).Catch(err => {
                alreadyClicked = false;
            });
        }
    }
}
