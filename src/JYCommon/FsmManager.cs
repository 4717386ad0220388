/*
 * Keeps named state machines and drives them from Unity's frame loop. CreateFsm registers a
 * machine under a unique name, Update passes it scaled and unscaled frame time each frame, and
 * DestroyFsm or OnDestroy shut it down; a name can be reused only after its machine is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JYCommon
{
    /// <summary>
    /// Holds the state machines by name and updates each running one every frame.
    /// </summary>
    public class FsmManager : MonoBehaviour
    {
        private readonly Dictionary<string, IFsmUpdate> m_Fsms = new Dictionary<string, IFsmUpdate>();
        private readonly List<IFsmUpdate> m_Updating = new List<IFsmUpdate>();

        public IFsm<T> CreateFsm<T>(string name, T owner, params FsmState<T>[] states) where T : class
        {
            if (m_Fsms.ContainsKey(name))
            {
                throw new InvalidOperationException("Already exist FSM '" + name + "'.");
            }
            Fsm<T> fsm = new Fsm<T>(name, owner, states);
            m_Fsms.Add(name, fsm);
            return fsm;
        }

        public bool DestroyFsm<T>(IFsm<T> fsm) where T : class
        {
            IFsmUpdate update;
            // The entry must be this exact object, so a stale reference whose name now belongs to
            // a newer machine returns false and leaves that machine running.
            if (fsm == null || !m_Fsms.TryGetValue(fsm.Name, out update) || update != fsm)
            {
                return false;
            }
            m_Fsms.Remove(fsm.Name);
            update.Shutdown();
            return true;
        }

        private void Update()
        {
            // A state may create or destroy machines while it updates, so the frame works on a copy.
            m_Updating.Clear();
            m_Updating.AddRange(m_Fsms.Values);
            foreach (IFsmUpdate fsm in m_Updating)
            {
                // A machine created during this loop is first updated next frame.
                fsm.Update(Time.deltaTime, Time.unscaledDeltaTime);
            }
        }

        private void OnDestroy()
        {
            // Looping over a copy keeps the loop valid if a Shutdown changes m_Fsms.
            foreach (IFsmUpdate fsm in new List<IFsmUpdate>(m_Fsms.Values))
            {
                fsm.Shutdown();
            }
            m_Fsms.Clear();
        }
    }
}
