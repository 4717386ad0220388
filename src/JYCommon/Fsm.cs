using System;
using System.Collections.Generic;

namespace JYCommon
{
    /// <summary>
    /// A finite state machine owned by an object of type T; FsmManager updates the current state every frame.
    /// </summary>
    public interface IFsm<T> where T : class
    {
        string Name { get; }
        T Owner { get; }
        FsmState<T> CurrentState { get; }
        void Start<TState>() where TState : FsmState<T>;
    }

    /// <summary>
    /// One state of a machine; the machine calls OnEnter when it changes to the state, OnUpdate every frame while
    /// it is current, and OnLeave when it leaves it or is destroyed.
    /// </summary>
    public abstract class FsmState<T> where T : class
    {
        public virtual void OnEnter(IFsm<T> fsm)
        {
        }

        public virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds)
        {
        }

        public virtual void OnLeave(IFsm<T> fsm, bool isShutdown)
        {
        }

        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T>
        {
            ((Fsm<T>)fsm).ChangeState(typeof(TState));
        }
    }

    internal interface IFsmUpdate
    {
        void Update(float elapseSeconds, float realElapseSeconds);
        void Shutdown();
    }

    internal sealed class Fsm<T> : IFsm<T>, IFsmUpdate where T : class
    {
        private readonly Dictionary<Type, FsmState<T>> m_States = new Dictionary<Type, FsmState<T>>();

        public Fsm(string name, T owner, FsmState<T>[] states)
        {
            Name = name;
            Owner = owner;
            foreach (FsmState<T> state in states)
            {
                m_States.Add(state.GetType(), state);
            }
        }

        public string Name { get; private set; }
        public T Owner { get; private set; }
        public FsmState<T> CurrentState { get; private set; }

        public void Start<TState>() where TState : FsmState<T>
        {
            if (CurrentState != null)
            {
                throw new InvalidOperationException("FSM '" + Name + "' is running, it can not start again.");
            }
            ChangeState(typeof(TState));
        }

        internal void ChangeState(Type stateType)
        {
            FsmState<T> next;
            if (!m_States.TryGetValue(stateType, out next))
            {
                throw new InvalidOperationException("FSM '" + Name + "' has no state '" + stateType.FullName + "'.");
            }
            if (CurrentState != null)
            {
                CurrentState.OnLeave(this, false);
            }
            UnityEngine.Debug.Log("FSM '" + Name + "' enters " + stateType.Name);
            CurrentState = next;
            next.OnEnter(this);
        }

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (CurrentState != null)
            {
                CurrentState.OnUpdate(this, elapseSeconds, realElapseSeconds);
            }
        }

        public void Shutdown()
        {
            if (CurrentState != null)
            {
                CurrentState.OnLeave(this, true);
                CurrentState = null;
            }
        }
    }
}
