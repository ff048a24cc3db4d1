/*
 * Places a smoke sprite where a ray hit a surface, then sizes and plays it from the impact
 * velocity and the surface widths at the hit point. Hits on colliders without SurfaceProperties
 * change nothing.
 */
using UnityEngine;

public class SmokeEffect : EffectBase {

    public Animator animator;
    public SpriteRenderer sprite;

    public Vector2 spriteSize;

    public float maxVelocity = 15f;
    
    protected override void OnTrigger()
    {
        isAlive = true;
        currentTime = 0;
    }

    public void Spawn(RaycastHit hit, Vector3 velocity)
    {
        SurfaceProperties surface = hit.collider.GetComponent<SurfaceProperties>();

        if (surface)
        {
            transform.position = hit.point;
            transform.rotation = hit.transform.rotation;

            SurfaceProperties.SurfaceSides side = surface.GetSide(hit.normal);

            // size[1] is used when travelling toward negative x, size[0] otherwise.
            float[] size = surface.GetSideWidth(side, surface.GetLocalPoint(hit.point));

            float trailSize = 1f;
            float speedRatio = 1f;

            Vector3 dir = velocity.normalized;
            float f = Vector3.Dot(dir, -hit.normal);

            if(dir.x != 0 && (f < 0.9f || f > -0.9f))
            {
                if (dir.x < 0)
                {
                    sprite.flipX = true;
                    // Width is capped at 1: a side width of 0.5 with spriteSize.x 100 gives 0.5 /
                    // 1 = 0.5.
                    trailSize = Mathf.Min(size[1] / (spriteSize.x * 0.01f), 1);
                }
                else
                {
                    sprite.flipX = false;
                    trailSize = Mathf.Min(size[0] / (spriteSize.x * 0.01f), 1);
                }
               
                speedRatio = Mathf.Min(Mathf.Abs(velocity.x / maxVelocity), 1);

                animator.SetTrigger("PlayOneSide");
            }
            else
            {
                // Both sides play, so the narrower side limits a half-width sprite.
                trailSize = Mathf.Min(Mathf.Min(size[0], size[1]) / (spriteSize.x * 0.5f * 0.01f), 1);
                speedRatio = Mathf.Min(Mathf.Abs(velocity.y / maxVelocity), 1);
                animator.SetTrigger("PlayTwoSide");
            }

            Debug.Log("Size: " + trailSize + ", speed: " + speedRatio);
            // Height is the width scaled by speedRatio, the impact speed over maxVelocity capped
            // at 1.
            transform.localScale = new Vector3(trailSize, trailSize = trailSize * speedRatio, 1);
        }
    }
}
