// Stand-in for the maker's small state machine ALVOFEN.LiteFSM (written from the game's callers).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ALVOFEN
{
    public class LiteFSMState
    {
        public LiteFSM Performer;
        public float TickTime;
        public string Name;
        internal Action<LiteFSMState> onEnter, onUpdate, onExit;
    }

    public class LiteFSM
    {
        private readonly Dictionary<string, LiteFSMState> mStates = new Dictionary<string, LiteFSMState>();
        private LiteFSMState mCurrent;

        public string NextState { get; set; }
        public string CurrentState { get { return mCurrent == null ? null : mCurrent.Name; } }

        public void Add(string name, Action<LiteFSMState> onEnter, Action<LiteFSMState> onUpdate, Action<LiteFSMState> onExit = null)
        {
            mStates[name] = new LiteFSMState { Performer = this, Name = name, onEnter = onEnter, onUpdate = onUpdate, onExit = onExit };
        }

        public void Update(float dt)
        {
            if (NextState != null)
            {
                string name = NextState;
                NextState = null;
                if (!mStates.TryGetValue(name, out LiteFSMState next))
                {
                    Debug.Log("[LiteFSM] state not registered: " + name);
                    mStates[name] = next = new LiteFSMState { Performer = this, Name = name };
                }
                if (mCurrent != null && mCurrent.onExit != null) mCurrent.onExit(mCurrent);
                mCurrent = next;
                next.TickTime = 0f;
                if (next.onEnter != null) next.onEnter(next);
            }
            if (mCurrent == null) return;
            mCurrent.TickTime += dt;
            if (mCurrent.onUpdate != null) mCurrent.onUpdate(mCurrent);
        }
    }
}
