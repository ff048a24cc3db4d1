/*
 * Empty CharacterStateMachine subclass that BugBot and EnemyTurret derive from.
 */
using UnityEngine;
using Lorviro;

public class EnemyBase : CharacterStateMachine {
}
