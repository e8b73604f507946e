/*
 * Controls the menu page. When enabled in menu status, it runs BeforeEnable, then clears the play
 * guard and calls AfterEnable. Play sets alreadyClickPlay so that repeated clicks start only one
 * BeforePlay chain, and when that chain finishes the guard is reset and the pager shows the game.
 * Ranks and Shop are empty virtual hooks.
 */
using PeldeLix.Tools.Extensions;
using RSG;
using UnityEngine;

namespace PeldeLix.Template
{
    public class MenuController : MonoBehaviour
    {
        protected PageManager pager;

        private bool alreadyClickPlay;
        public void Init(PageManager pager)
        {
            this.pager = pager;
        }

        private void OnEnable()
        {
            if (pager == null) return;
            if (pager.Status != PAGE_STATUS.MENU) return;

            BeforeEnable().ThenInMainThread(v => {
                alreadyClickPlay = false;
                AfterEnable();
            });
        }

        protected virtual IPromise<bool> BeforeEnable()
        {
            return Promise<bool>.Resolved(true);
        }

        protected void AfterEnable()
        {
        }

        protected virtual IPromise<bool> BeforePlay()
        {
            return Promise<bool>.Resolved(true);
        }

        public void Play()
        {
            // Clicks outside menu status are ignored.
            if (pager.Status != PAGE_STATUS.MENU) return;
            if (alreadyClickPlay) return;
            alreadyClickPlay = true;

            BeforePlay().ThenInMainThread(v => {
                alreadyClickPlay = false;
                pager.DisplayGame();
            });
        }

        public virtual void Ranks()
        {

        }

        public virtual void Shop()
        {

        }
    }
}
