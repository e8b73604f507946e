/*
 * Controls the game page. When enabled while the pager is in game status, it subscribes to the
 * "death" notification of the "game" pool and runs the BeforeEnable, DuringEnable and AfterEnable
 * hooks in turn. StartLose pushes true on that notification, which triggers Lose. Lose runs
 * BeforeLose, and only if that yields true does it run AfterLose and then show the end-game page.
 * Init must set the pager before the component is enabled, otherwise OnEnable returns early and
 * nothing is subscribed.
 */
using PeldeLix.Module.Notification;
using PeldeLix.Tools.Extensions;
using RSG;
using System;
using UnityEngine;

namespace PeldeLix.Template
{
    public class GameController : MonoBehaviour
    {
        protected PageManager pager;

        protected NotificationPool GamePool;

        public void Init(PageManager pager)
        {
            this.pager = pager;
        }

        private void OnEnable()
        {
            if (pager == null) return;
            if (pager.Status != PAGE_STATUS.GAME) return;

            GamePool = NotificationCenter.GetPool("game");
            GamePool.GetNotification<bool>("death")
                .Subscribe(v => {
                    // A false value is ignored, so only true starts the losing sequence.
                    if (!v) return;
                    Lose();
                }).TakeUntilDestroy(this);

            // The promises returned by DuringEnable and AfterEnable are not chained, because each
            // callback only starts its hook and discards the result.
            BeforeEnable()
                .ThenInMainThread(res => { DuringEnable(); })
                .ThenInMainThread(res => { AfterEnable(); })
                .Done();
        }

        protected virtual IPromise<bool> BeforeEnable()
        {
            return Promise<bool>.Resolved(true);
        }

        protected virtual IPromise<bool> DuringEnable()
        {
            return Promise<bool>.Resolved(true);
        }

        protected virtual IPromise<bool> AfterEnable()
        {
            return Promise<bool>.Resolved(true);
        }

        public void StartLose()
        {
            GamePool.GetNotification<bool>("death").SetValueAndForceNotify(true);
        }

        private void Lose()
        {
            BeforeLose().ThenInMainThread(res => {
                if (!res) return;
                // The end-game page is shown only after AfterLose resolves.
                AfterLose().Then(_ => {
                    pager.DisplayEndGame();
                });
            }).Done();
        }

        protected virtual IPromise<bool> BeforeLose()
        {
            return Promise<bool>.Resolved(true);
        }

        protected virtual IPromise<bool> AfterLose()
        {
            return Promise<bool>.Resolved(true);
        }
    }
}
