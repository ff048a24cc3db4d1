using System;
using Lorviro.Core;

namespace Lorviro
{
    /// <summary>
    /// State machine base of the motor-driven character (CharacterMotor) and the enemies (EnemyBase).
    /// It is the same mechanism as <see cref="StateMachine"/>; these subclasses name the state
    /// <c>currentState</c> and drive their states from <c>_Update</c> handlers.
    /// </summary>
    public abstract class CharacterStateMachine : StateMachine
    {
        protected Enum currentState
        {
            get { return CurrentState; }
            set { CurrentState = value; }
        }
    }
}
