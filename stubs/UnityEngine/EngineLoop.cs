// Stand-in for the Unity engine's player loop: the one public entry through which the start and
// the tests run frames. Work queued with NextFrame runs at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static List<Action> pending = new List<Action>();

        public static int FrameCount { get; private set; }

        // Runs an action at the start of the next frame (used by the stand-ins of outside services).
        public static void NextFrame(Action action)
        {
            pending.Add(action);
        }

        public static void RunFrame()
        {
            List<Action> due = pending;
            pending = new List<Action>();
            foreach (Action action in due)
                action();
            FrameCount++;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                RunFrame();
        }
    }
}
