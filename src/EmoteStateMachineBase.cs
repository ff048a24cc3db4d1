/*
 * Empty StateMachineBehaviour subclass that adds no behavior of its own.
 */
using UnityEngine;

public class EmoteStateMachineBase : StateMachineBehaviour
{
}
