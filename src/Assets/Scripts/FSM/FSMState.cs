using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.FSM
{
    /// <summary>
    /// A state of a finite state machine: the transitions it accepts and the states they lead to.
    /// Reason decides on a transition, Act runs the state.
    /// </summary>
    public abstract class FSMState
    {
        protected Dictionary<Transition, StateID> map = new Dictionary<Transition, StateID>();
        protected StateID stateID;

        public StateID ID
        {
            get { return stateID; }
        }

        /// <summary>
        /// A transition can lead to one state only; adding it twice logs an error and keeps the first.
        /// </summary>
        public void AddTransition(Transition trans, StateID id)
        {
            if (map.ContainsKey(trans))
            {
                Debug.LogError("FSMState ERROR: State " + stateID + " already has transition " + trans);
                return;
            }
            map.Add(trans, id);
        }

        /// <summary>
        /// The state the transition leads to, or StateID.None when this state does not accept it.
        /// </summary>
        public StateID GetOutputState(Transition trans)
        {
            StateID id;
            return map.TryGetValue(trans, out id) ? id : StateID.None;
        }

        public virtual void DoBeforeEntering()
        {
        }

        public virtual void DoBeforeLeaving()
        {
        }

        public abstract void Reason();

        public abstract void Act();

        /// <summary>
        /// A one-off action the owner asks of the current state (the end of a swing, with whether it hit).
        /// </summary>
        public virtual void SingleAction(bool hit)
        {
        }

        public virtual void TryTransition()
        {
        }
    }
}
