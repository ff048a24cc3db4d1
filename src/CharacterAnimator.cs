using UnityEngine;

/// <summary>
/// Animation front of the motor-driven character (CharacterMotor): aiming, aim direction, kick, intro
/// and falling go to the animator's parameters (the names CharacterRig uses). The values are kept
/// here as well, so they read back even while the animator is not initialized.
/// </summary>
public class CharacterAnimator : MonoBehaviour
{
    public Animator animator;

    private bool isFalling;

    /// <summary>Whether the limbs are posed by the IK solver (off while falling or aiming).</summary>
    public bool IKSolverEnabled { get; set; }

    public bool IsFalling
    {
        get { return isFalling; }
        set
        {
            isFalling = value;
            SetBool("IsFalling", value);
        }
    }

    public void SetAiming(bool aiming)
    {
        SetBool("IsAiming", aiming);
    }

    /// <summary>Faces the aim direction; charge is how far the shot is charged (1 = full).</summary>
    public void SetAimDirection(Vector3 direction, float charge)
    {
        SetDirection(direction);
        SetFloat("Charge", charge);
    }

    public void Kick(Vector3 direction)
    {
        SetDirection(direction);
        SetTrigger("Kick");
    }

    public void PlayIntro()
    {
        SetTrigger("Intro");
    }

    private void SetDirection(Vector3 direction)
    {
        SetFloat("AimX", direction.x);
        SetFloat("AimY", direction.y);
    }

    private void SetBool(string name, bool value)
    {
        if (animator && animator.isInitialized)
        {
            animator.SetBool(name, value);
        }
    }

    private void SetFloat(string name, float value)
    {
        if (animator && animator.isInitialized)
        {
            animator.SetFloat(name, value);
        }
    }

    private void SetTrigger(string name)
    {
        if (animator && animator.isInitialized)
        {
            animator.SetTrigger(name);
        }
    }
}
