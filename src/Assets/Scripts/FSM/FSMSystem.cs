using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.FSM
{
    /// <summary>
    /// Holds the states of one machine. The first state added is the current one.
    /// </summary>
    public class FSMSystem
    {
        private readonly List<FSMState> _states = new List<FSMState>();

        public FSMState CurrentState { get; private set; }

        public StateID CurrentStateID { get; private set; }

        /// <summary>
        /// The state left by the last transition.
        /// </summary>
        public StateID LastStateId { get; private set; }

        public void AddState(FSMState s)
        {
            if (s == null)
            {
                Debug.LogError("FSM ERROR: Null reference is not allowed");
                return;
            }
            if (_states.Exists(state => state.ID == s.ID))
            {
                Debug.LogError("FSM ERROR: Impossible to add state " + s.ID + " because state has already been added");
                return;
            }
            _states.Add(s);
            if (_states.Count == 1)
            {
                CurrentState = s;
                CurrentStateID = s.ID;
            }
        }

        /// <summary>
        /// A transition the current state does not accept is logged and changes nothing. Otherwise
        /// the current state is left and the target entered, even when it is the same state.
        /// </summary>
        public void PerformTransition(Transition trans)
        {
            StateID id = CurrentState.GetOutputState(trans);
            if (id == StateID.None)
            {
                Debug.LogError("FSM ERROR: State " + CurrentStateID + " does not have a target state for transition " + trans);
                return;
            }
            FSMState target = _states.Find(state => state.ID == id);
            if (target == null)
            {
                Debug.LogError("FSM ERROR: State " + id + " was never added");
                return;
            }
            LastStateId = CurrentStateID;
            CurrentState.DoBeforeLeaving();
            CurrentState = target;
            CurrentStateID = id;
            CurrentState.DoBeforeEntering();
        }
    }
}
