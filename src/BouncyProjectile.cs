/*
 * Handles what a launched ball does when it strikes something. When the cast hits a BoxCollider,
 * it works out which face was hit and how far the face reaches on each side of the contact. It
 * then looks up the SurfaceProperties of that face to decide whether to bounce, finish the level
 * or destroy the ball, and spawns a pooled BallBounce effect sized and coloured from that result.
 * Bounce reflects the direction, adds bounceBoost to speed, counts the bounce and flares the trail
 * before tweening it back. The bounce count is reset on each Launch, and an undo input destroys
 * the ball at any time.
 */
using UnityEngine;
using DG.Tweening;

public class BouncyProjectile : ProjectileBase
{
    [Header("Effects")]
    public BallBounce bounceEffect;
    public TrailRenderer trailRender; 
	public float bounceBoost; 

	private Tween trailTween; 
	/// <summary>
	/// Trail width captured in Start; every bounce tween returns the trail to this width.
	/// </summary>
	private float trailStartWidth; 
	private float trailWidth;
	private int bounces; 
	
	[Header("Projectile specific")]
	public bool limitBounces = true;

    public int maxBounces = 1;

	/// <summary>
	/// Setting this pushes the value straight to the TrailRenderer, so the DOTween getter and
	/// setter below animate the visible trail.
	/// </summary>
	public float TrailWidth
	{
		get
		{
			return this.trailWidth;
		}
		set
		{
			this.trailWidth = value;
			this.trailRender.startWidth = this.trailWidth;
		}
	}

	void Start()
	{
		this.trailWidth = this.trailRender.startWidth;
		this.trailStartWidth = this.trailWidth;

        // Adds a debug row for maxBounces, limited to 0 to 100, whose changes arrive through
        // BallBouncesChanged.
        DebugList.AddIntRow("Ball Bounces", BallBouncesChanged, maxBounces, 0, 100);
    }

    private void OnEnable()
    {
        // Removing a newly built delegate in OnDisable works because delegates compare equal when
        // their target and method match.
        InputEvents.undoEvent += new InputEvents.UndoEventHandler(CancelLaunch);
    }

    private void OnDisable()
    {
        InputEvents.undoEvent -= new InputEvents.UndoEventHandler(CancelLaunch);
    }

    private void BallBouncesChanged(int value)
    {
        maxBounces = value;
    }

    public override void Launch(Vector3 direction, float speed, float boost)
    {
        ProceduralCamera.current.SetTarget(gameObject);

        // Resets the count that OnHitObject compares against maxBounces.
        bounces = 0;

        base.Launch(direction, speed, boost);
    }

    private void Bounce(Vector3 normal)
    {
        direction = Vector3.Reflect(direction, normal);
        speed += bounceBoost;
        bounces++;
        // Kills any running width tween first, so two tweens don't drive TrailWidth at once.
        if (trailTween != null)
        {
            trailTween.Kill();
        }
        this.TrailWidth = 2f;
        // Eases the flared width of 2 back to trailStartWidth over 0.6 seconds.
        this.trailTween = DOTween.To(() => this.TrailWidth, delegate (float x)
        {
            this.TrailWidth = x;
        }, this.trailStartWidth, 0.6f);
    }

    protected override void OnHitObject(RaycastHit hit)
    {
        Collider collider = hit.collider;
        SurfaceProperties.SurfaceSides side = SurfaceProperties.SurfaceSides.None;
        float leftWidth = 0f;
        float rightWidth = 0f;
        bool useFallback = false;

        if (collider is BoxCollider)
        {
            BoxCollider boxCollider = collider as BoxCollider;
            // Gives the contact point relative to the box centre in the collider's unscaled local
            // space; the widths below multiply by localScale to undo that.
            Vector3 localHitPoint = hit.transform.InverseTransformPoint(hit.point) - boxCollider.center;
            float dotTop = Vector3.Dot(hit.normal, hit.transform.up);
            float dotRight = Vector3.Dot(hit.normal, hit.transform.right);
            Debug.DrawLine(hit.point, hit.point + hit.normal, Color.yellow, 1f);
            // A face counts as hit when the normal is within the 0.45 dot threshold of that local
            // axis. Below 0.99 the hit is treated as tilted (an edge or a corner), and leftWidth
            // and rightWidth stay 0.
            if (dotTop >= 0.45f)
            {
                side = SurfaceProperties.SurfaceSides.Top;
                Debug.DrawLine(hit.point, hit.point + hit.transform.up, Color.blue, 1f);
                useFallback = dotTop < 0.99f;
                if (!useFallback)
                {
                    // Example: size.x 4, localHitPoint.x 0.5, localScale.x 2 gives leftWidth (2 +
                    // 0.5) * 2 = 5 and rightWidth (2 - 0.5) * 2 = 3.
                    float size = boxCollider.size.x / 2f + localHitPoint.x;
                    leftWidth = size * hit.transform.localScale.x;
                    rightWidth = (boxCollider.size.x / 2f - localHitPoint.x) * hit.transform.localScale.x;
                }
            }
            else if (dotTop <= -0.45f)
            {
                side = SurfaceProperties.SurfaceSides.Bottom;
                Debug.DrawLine(hit.point, hit.point - hit.transform.up, Color.blue, 1f);
                useFallback = dotTop > -0.99f;
                if (!useFallback)
                {
                    // Seen from below, the face is mirrored, so the signs swap compared with the
                    // top face.
                    float size = boxCollider.size.x / 2f - localHitPoint.x;
                    leftWidth = size * hit.transform.localScale.x;
                    rightWidth = (boxCollider.size.x / 2f + localHitPoint.x) * hit.transform.localScale.x;
                }
            }
            else if (dotRight <= -0.45f)
            {
                side = SurfaceProperties.SurfaceSides.Left;
                Debug.DrawLine(hit.point, hit.point - hit.transform.right, Color.blue, 1f);
                useFallback = dotRight > -0.99f;
                if (!useFallback)
                {
                    // The side faces measure along the local y axis instead of x.
                    float boxWidth = boxCollider.size.y / 2f + localHitPoint.y;
                    leftWidth = boxWidth * hit.transform.localScale.y;
                    rightWidth = (boxCollider.size.y / 2f - localHitPoint.y) * hit.transform.localScale.y;
                }
            }
            else if (dotRight >= 0.45f)
            {
                side = SurfaceProperties.SurfaceSides.Right;
                Debug.DrawLine(hit.point, hit.point + hit.transform.right, Color.blue, 1f);
                useFallback = dotRight < 0.99f;
                if (!useFallback)
                {
                    float boxWidth = boxCollider.size.y / 2f - localHitPoint.y;
                    leftWidth = boxWidth * hit.transform.localScale.y;
                    rightWidth = (boxCollider.size.y / 2f + localHitPoint.y) * hit.transform.localScale.y;
                }
            }
        }

        // A collider without SurfaceProperties always destroys the ball in the else branch below.
        SurfaceProperties surfaceProperties = collider.gameObject.GetComponent<SurfaceProperties>();
        if (surfaceProperties)
        {
            surfaceProperties.Activate();
            SurfaceProperties.Type type = surfaceProperties.type;
            switch (type)
            {
                case SurfaceProperties.Type.Normal:
                    break;

                case SurfaceProperties.Type.Goal:
                    GameEvents.LevelEvent(GameEvents.LevelEventType.Complete);
                    UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.ResultScreen);
                    AudioManager.PlaySFXClip("Goal");
                    Destroy(true);
                    break;
            }
            
            Color color = Color.white;
            // The face found above picks the property; side stays None for colliders that are not
            // boxes and for faces not matched by any threshold.
            switch (surfaceProperties.GetProperties(side))
            {
                case SurfaceProperties.Properties.NonBounceable:
                    color = new Color(0.50980395f, 0.4862745f, 1f);
                    AudioManager.PlaySFXClip("BallDisintegrate");
                    Destroy(true);
                    break;
                case SurfaceProperties.Properties.Bounceable:
                    // With maxBounces 1, the first hit bounces and raises bounces to 1, and the
                    // next bounceable hit destroys the ball.
                    if (this.bounces == this.maxBounces && this.limitBounces)
                    {
                        AudioManager.PlaySFXClip("BallDisintegrate");
                        Destroy(true);
                    }
                    else
                    {
                        Vector3 fixedNormal = hit.normal;
                        // Zeroing z means the reflection changes only the x and y parts of
                        // direction.
                        fixedNormal.z = 0;
                        Bounce(fixedNormal);
                        AudioManager.PlaySFXClip("BallImpact");
                    }
                    color = new Color(1f, 0.84313726f, 0.2f);
                    break;
            }

            if (bounceEffect != null)
            {
                BallBounce newBounceEffect = ObjectPool.instance.GetObject<BallBounce>(bounceEffect.name, hit.point, Quaternion.LookRotation(transform.forward, hit.normal));
                newBounceEffect.leftWidth = leftWidth;
                newBounceEffect.rightWidth = rightWidth;
                // Impact force is the share of maxSpeed in use, for example speed 10 with maxSpeed
                // 20 gives 0.5.
                newBounceEffect.impactForce = speed / maxSpeed;
                newBounceEffect.mainColor = color;
                newBounceEffect.Play();
            }
        }
        else
        {
            AudioManager.PlaySFXClip("BallDisintegrate");
            Destroy(true);
        }
    }

    private void GetSurfaceProperties(int triangleIndex)
    {

    }

    private void CancelLaunch()
    {
        Destroy(true);
    }

    public override void Destroy(bool addFX = true)
    {
        // Clears the trail points before the base Destroy runs, so old segments don't remain.
        trailRender.Clear();
        base.Destroy(addFX);
    }
}
