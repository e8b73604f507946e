/*
 * Wraps RSG promises so that callbacks run through MainThreadExecutor, with success callbacks
 * queued for Update and failure callbacks for LateUpdate. The first two methods return a new
 * promise that settles only after the queued callback has run, so later handlers see its effects.
 */
namespace PeldeLix.Tools.Extensions {
    using PeldeLix.Tools.Unity;
    using RSG;

    public static class PromiseExtensions {
        public static IPromise<T> ThenInMainThread<T> (this IPromise<T> promise, System.Action<T> func) {
            var prm = new Promise<T> ();
            promise.Then ((v) => MainThreadExecutor.executeInUpdate (() => {
                func (v);
                prm.Resolve (v);
            }))
                .Catch ((err) => {
                    prm.Reject (err);
                })
                .Done ();
            return prm;
        }
        public static IPromise<T> CatchInMainThread<T> (this IPromise<T> promise, System.Action<System.Exception> func) {
            var prm = new Promise<T> ();

            promise.Then ((u) => prm.Resolve (u))
                .Catch ((err) =>
                    MainThreadExecutor.executeInLateUpdate (() => {
                        func (err);
                        prm.Reject (err);
                    }))
                .Done ();
            return prm;
        }
        public static IPromise<T> FinallyInMainThread<T> (this IPromise<T> promise, System.Action func) {
            // This returns the Finally chain itself, so it does not wait for func to run.
            return promise.Finally (() => {
                MainThreadExecutor.executeInUpdate (func);
            });
        }
    }
}
