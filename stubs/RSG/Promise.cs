// Stand-in for the RSG promise library (RSG.Promise<T>): settle once, chain callbacks, pass rejections down to Catch.
using System;
using System.Collections.Generic;
using System.Threading;

namespace RSG
{
    public enum PromiseState
    {
        Pending,
        Resolved,
        Rejected
    }

    public interface IPromise<T>
    {
        // Runs the action with the value; the returned promise resolves with the same value.
        IPromise<T> Then(Action<T> onResolved);

        // The returned promise resolves with the function's result.
        IPromise<U> Then<U>(Func<T, U> onResolved);

        // The returned promise settles as the promise that the function returns.
        IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved);

        // Handles a rejection; the returned promise then resolves (with default(T)), or rejects if the handler throws.
        IPromise<T> Catch(Action<Exception> onRejected);

        // Runs the action either way; the returned promise settles as this one.
        IPromise<T> Finally(Action onComplete);

        // Ends a chain: a rejection that reaches it is reported with Debug.LogError.
        void Done();
    }

    /// <summary>
    /// Callbacks run once the promise settles, on the thread that settles it (at once when it already has).
    /// An exception thrown in a callback rejects the promise that callback's Then/Catch/Finally returned.
    /// Settling a promise twice throws InvalidOperationException.
    /// </summary>
    public class Promise<T> : IPromise<T>
    {
        readonly object sync = new object();
        List<Action> handlers = new List<Action>();
        PromiseState state = PromiseState.Pending;
        T value;
        Exception error;

        public Promise()
        {
        }

        public Promise(Action<Action<T>, Action<Exception>> resolver)
        {
            try
            {
                resolver(Resolve, Reject);
            }
            catch (Exception e)
            {
                TrySettle(PromiseState.Rejected, default(T), e);
            }
        }

        public PromiseState CurState
        {
            get { lock (sync) return state; }
        }

        public static IPromise<T> Resolved(T value)
        {
            var promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        public static IPromise<T> Rejected(Exception error)
        {
            var promise = new Promise<T>();
            promise.Reject(error);
            return promise;
        }

        /// <summary>
        /// Resolves with every value, in the order given, once all resolve; rejects with the first rejection.
        /// </summary>
        public static IPromise<IEnumerable<T>> All(params IPromise<T>[] promises)
        {
            var all = new Promise<IEnumerable<T>>();
            var results = new T[promises.Length];
            int remaining = promises.Length;
            if (remaining == 0)
            {
                all.Resolve(results);
                return all;
            }
            for (int i = 0; i < promises.Length; i++)
            {
                int index = i;
                promises[i].Then(v =>
                {
                    results[index] = v;
                    if (Interlocked.Decrement(ref remaining) == 0)
                        all.Resolve(results);
                }).Catch(e => all.TrySettle(PromiseState.Rejected, null, e));
            }
            return all;
        }

        public void Resolve(T value)
        {
            if (!TrySettle(PromiseState.Resolved, value, null))
                throw new InvalidOperationException("Resolve: the promise is already " + CurState + ".");
        }

        public void Reject(Exception error)
        {
            if (!TrySettle(PromiseState.Rejected, default(T), error))
                throw new InvalidOperationException("Reject: the promise is already " + CurState + ".", error);
        }

        public IPromise<T> Then(Action<T> onResolved)
        {
            return Chain<T>((v, next) =>
            {
                onResolved(v);
                next.Resolve(v);
            }, null);
        }

        public IPromise<U> Then<U>(Func<T, U> onResolved)
        {
            return Chain<U>((v, next) => next.Resolve(onResolved(v)), null);
        }

        public IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved)
        {
            return Chain<U>((v, next) =>
            {
                onResolved(v)
                    .Then(u => next.Resolve(u))
                    .Catch(e => next.Reject(e));
            }, null);
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            return Chain<T>((v, next) => next.Resolve(v), (e, next) =>
            {
                onRejected(e);
                next.Resolve(default(T));
            });
        }

        public IPromise<T> Finally(Action onComplete)
        {
            return Chain<T>((v, next) =>
            {
                onComplete();
                next.Resolve(v);
            }, (e, next) =>
            {
                onComplete();
                next.Reject(e);
            });
        }

        public void Done()
        {
            OnSettled(() =>
            {
                if (state == PromiseState.Rejected)
                    UnityEngine.Debug.LogError("Unhandled promise rejection: " + error);
            });
        }

        // Settles once; false when already settled. The waiting callbacks run outside the lock.
        bool TrySettle(PromiseState newState, T newValue, Exception newError)
        {
            List<Action> waiting;
            lock (sync)
            {
                if (state != PromiseState.Pending)
                    return false;
                value = newValue;
                error = newError;
                state = newState;
                waiting = handlers;
                handlers = null;
            }
            foreach (var handler in waiting)
                handler();
            return true;
        }

        void OnSettled(Action handler)
        {
            lock (sync)
            {
                if (state == PromiseState.Pending)
                {
                    handlers.Add(handler);
                    return;
                }
            }
            handler();
        }

        // The returned promise is settled by onResolved or onRejected (a missing onRejected passes the rejection on);
        // an exception they throw rejects it.
        Promise<U> Chain<U>(Action<T, Promise<U>> onResolved, Action<Exception, Promise<U>> onRejected)
        {
            var next = new Promise<U>();
            OnSettled(() =>
            {
                try
                {
                    if (state == PromiseState.Resolved)
                        onResolved(value, next);
                    else if (onRejected != null)
                        onRejected(error, next);
                    else
                        next.Reject(error);
                }
                catch (Exception e)
                {
                    if (!next.TrySettle(PromiseState.Rejected, default(U), e))
                        UnityEngine.Debug.LogError("Exception in a promise callback after it settled: " + e);
                }
            });
            return next;
        }
    }
}
