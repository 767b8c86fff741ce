// Stand-in support: a hidden component that runs the library and service stand-ins' work on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
    internal sealed class FrameRunner : MonoBehaviour
    {
        static FrameRunner instance;
        readonly List<Action> later = new List<Action>();
        readonly List<Func<bool>> ticks = new List<Func<bool>>();

        static FrameRunner Get()
        {
            if (instance == null)
            {
                var go = new GameObject("[StandInRunner]");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<FrameRunner>();
            }
            return instance;
        }

        // Runs the action once, in the next frame's Update.
        public static void Later(Action action) => Get().later.Add(action);

        // Calls tick every frame (from the next one on) until it returns false.
        public static void Every(Func<bool> tick) => Get().ticks.Add(tick);

        void Update()
        {
            var now = later.ToArray();
            later.Clear();
            foreach (var a in now)
                try { a(); } catch (Exception e) { EngineLoop.Report(e, this); }
            foreach (var t in ticks.ToArray())
            {
                bool keep;
                try { keep = t(); } catch (Exception e) { EngineLoop.Report(e, this); keep = false; }
                if (!keep) ticks.Remove(t);
            }
        }
    }
}
