using System;
using System.Collections;
using System.Collections.Generic;
using PeldeLix.Tools.Unity;
using UnityEngine;

namespace PeldeLix.Module.Invoke
{
    
    /// <summary>
    /// Easy way to create a sequence of action that take time by using builder.
    /// 
    ///  Yield return function after wait for some time. 
    /// 
    ///  Sample :
    ///  
    ///  Enumerator WaitWithSomeLogic()
    ///  {
    ///     yield return new WaitForSeconds(3);
    ///     GameManager.Print("after 3 seconds we print this !");
    ///  }
    ///  
    ///  void CreateSequence()
    ///  {
    ///    new Sequence()
    ///     .AddDelay(4)
    ///     .AddMethod(LateJump)
    ///     .AddMethod(WaitWithSomeLogic())
    ///     .AddWhile(()=> atLeastOneElementStillAttackable == false)
    ///     .AddMethod(LateJump)
    ///     .AddMethod(()=>BabyIsFinished = true)
    ///     .Run();
    ///  }
    /// </summary>
    public class Sequence
    {
        /// <summary>
        /// Set to false after the last pass, and also after a Stop or StopNow break.
        /// </summary>
        public bool IsRunning { get; private set; }
        
        /// <summary>
        /// Each entry makes the coroutine step for one action. A null return makes that step last
        /// one frame.
        /// </summary>
        private List<Func<IEnumerator>> actions;
        private bool stopNow;
        private bool stop;



        /// <summary>
        /// When func is given, the sequence starts at once on MainThreadExecutor; the static Run
        /// and RunRepeat rely on this. Create passes null, so nothing runs until Run.
        /// </summary>
        private Sequence(Func<IEnumerator> func = null, float initialDelay = 0f, float repeateRate = -1f, int numberOfRepeat = 1)
        {
            actions = new List<Func<IEnumerator>>();
            stop = false;
            stopNow = false;
            
            if (func != null)
            {
                actions.Add(func);
                MainThreadExecutor.StartSequence(this, numberOfRepeat, initialDelay, repeateRate);
            }
        }

        /// <summary>
        /// Create a instance of the sequence.
        /// </summary>
        /// <returns>The instance builder.</returns>
        public static Sequence Create()
        {
            return new Sequence(null, 0f, -1f, 1);
        }

        /// <summary>
        /// Adds a method call as a action.
        /// </summary>
        /// <returns>The builder.</returns>
        /// <param name="function">Function.</param>
        public Sequence AddMethod(Action function)
        {
            // The action runs when its turn comes. Returning null then waits one frame before the
            // next step.
            actions.Add(() =>
            {
                function();
                return null;
            });
            return this;
        }

        /// <summary>
        /// Adds a sequence to this sequence.
        /// </summary>
        /// <returns>The methods from the second sequence</returns>
        /// <param name="seq">The second sequence</param>
        public Sequence AddSequence(Sequence seq)
        {
            // Copies the actions seq has now; anything added to seq later is not seen here.
            actions.AddRange(seq.actions);
            return this;
        }

        /// <summary>
        /// Adds a coroutine as a action.
        /// </summary>
        /// <returns>The builder.</returns>
        /// <param name="enumerator">Coroutine.</param>
        public Sequence AddMethod(IEnumerator enumerator)
        {
            // The same enumerator object is returned on every pass, so a repeat continues it from
            // where it stopped rather than from its start.
            actions.Add(() => { return enumerator; });
            return this;
        }

        /// <summary>
        /// Adds a Delay as a action.
        /// </summary>
        /// <returns>The builder.</returns>
        /// <param name="time">Time in second.</param>   
        public Sequence AddDelay(float time)
        {
            // A new Delay enumerator is made on each pass, so every repeat waits again.
            actions.Add(() => { return Delay(time); });
            return this;
        }

        IEnumerator Delay(float time)
        {
            yield return new WaitForSeconds(time);
        }

        
        /// <summary>
        /// Clear the sequence.
        /// </summary>
        public void Clear()
        {
            actions.Clear();
        }

        /// <summary>
        /// Stop the sequence at the end of the current pass.
        /// </summary>
        public void Stop()
        {
            // Checked only after a full pass over the actions.
            stop = true;
        }
        
        /// <summary>
        /// Stop the sequence immediatly.
        /// </summary>
        public void StopNow()
        {
            // Checked before each action; the action already running still finishes.
            stopNow = true;
        }

        /// <summary>
        /// Run the sequence with a possible delay.
        /// </summary>
        /// <param name="delay">Delay.</param>
        public void Run(float delay = 0f)
        {
            RunRepeat(1, delay, 0f);
        }

        /// <summary>
        /// numberOfRepeat -1 repeats until stopped. repeateRate is the wait between passes, with
        /// none after the last pass. Both stop flags are reset first.
        /// </summary>
        public void RunRepeat(int numberOfRepeat, float initialDelay = 0f, float repeateRate = 0f)
        {
            stop = false;
            stopNow = false;
            
            MainThreadExecutor.StartSequence(this, numberOfRepeat, initialDelay, repeateRate);
        }

        public static void Run(IEnumerator enumerator, float delay = 0f)
        {
            RunRepeat(enumerator, 1, delay);
        }

        /// <summary>
        /// The one enumerator instance is shared by every repeat.
        /// </summary>
        static void RunRepeat(IEnumerator enumerator, int numberOfRepeat, float initialDelay = 0f, float repeateRate = 0f)
        {
            Func<IEnumerator> ie = () => { return enumerator; };
            new Sequence(ie, initialDelay, repeateRate, numberOfRepeat);
        }

        public static void RunRepeat(Func<IEnumerator> enumerator, int numberOfRepeat, float initialDelay = 0f, float repeateRate = 0f)
        {
            new Sequence(enumerator, initialDelay, repeateRate, numberOfRepeat);
        }

        public static void Run(Action function, float delay = 0f)
        {
            RunRepeat(function, 1, delay);
        }

        public static void RunRepeat(Action function, int numberOfRepeat, float initialDelay = 0f, float repeateRate = 0f)
        {
            Func<IEnumerator> t = () =>
            {
                function();
                return null;
            };

            new Sequence(t, initialDelay, repeateRate, numberOfRepeat);
        }
        
        /// <summary>
        /// The defaults differ from RunRepeat: repeateRate -1 means no pause between passes.
        /// </summary>
        public void RunOn(MainThreadExecutor thread, float initialDelay = 0f, float repeateRate = -1f ,int numberOfRepeat = 1)
        {
            thread.StartCoroutine(GlobalCoroutine(initialDelay, repeateRate, numberOfRepeat));
        }

        IEnumerator GlobalCoroutine(float initialDelay, float repeateRate, int numberOfRepeat)
        {
            int i = numberOfRepeat;
            IsRunning = true;
            // The initial delay applies once, before the first pass only.
            if (initialDelay > 0f) yield return new WaitForSeconds(initialDelay);
            do
            {
                foreach (var f in actions)
                {
                    if(stopNow) break;
                    yield return f();
                }
                
                if (stop || stopNow) break;
                
                // With numberOfRepeat 3, i goes 3→2→1→0, giving three passes with a wait after the
                // first two. With 0 or less, the do-while still runs one pass.
                if (numberOfRepeat != -1) i--;
                if (numberOfRepeat == -1 || i > 0)
                {
                    if (repeateRate > 0f)
                        yield return new WaitForSeconds(repeateRate);
                }
            } while (i > 0 || numberOfRepeat == -1);

            IsRunning = false;
        }
    }
}
