using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerMovement : MonoBehaviour
{
    #region Inspector Configs

    public float MovementSpeed = 13f;
    public float JumpForce = 25f;
    public Vector2 SlopeAngle { get; private set; } = Vector2.right;

    [Header("Behavior Config")]
    [SerializeField] private float deccelRate = 10f;
    [SerializeField] private float runAccel = 5f;
    /// <summary>
    /// Both limits below are seconds, turned into fixed-step ticks when a timer starts: 0.1 s at a
    /// 0.02 s step rounds to 5 ticks.
    /// </summary>
    [SerializeField] private float CoyoteTimeLimit = 0.1f;
    [SerializeField] private float velocitySaveLimit = 0.1f;
    [SerializeField] private float slideBoost = 5f;
    /// <summary>
    /// Counted in physics ticks by UpdateTicks, not seconds; at a 0.02 s fixed step, 25 ticks last
    /// 0.5 s.
    /// </summary>
    private int slideBoostCooldownLimit = 25;

    [Header("Calculation Flags")]
    public bool DoSlopeCalculation = true;
    public bool DoVelocitySave = true;
    public bool DoCoyoteTime = true;
    public bool DoVariableJumpHight = true;
    public bool DoEZWalljump = true;
    public bool DoJumpBuffering = true;
    public bool DoWallSliding = true;
    public bool DoMovementBlocking = true;

    #endregion

    #region Inputs

    private InputAction MovementInputAction;

    public Vector2 MovementInput { get; private set; }

    #endregion

    #region Internal Values

    public int JumpCount = 0; // Extra Air jumps

    private int velocitySaveTicks = 0;
    private int CoyoteTimeTicks = 0;

    private int internalCoyoteTimeFrameLimit;
    private int internalVelocitySaveTimeFrameLimit;
    private int slideBoostCooldown;
    private int movementblockFrameLimit;
    private int movementBlockTicks;

    // Flags
    public bool OnSlope { get; private set; }
    public bool OnGround { get; private set; }
    public bool OnWall { get; private set; }
    public bool IsSliding { get; private set; }
    public bool IsAccel { get; private set; }
    public bool IsWallSliding { get; private set; }
    private bool velocitySave = false;
    private bool CoyoteTime = false;
    private bool usedCoyoteTime = false;
    /// <summary>
    /// Hits every layer except 6; masking with int.MaxValue also clears bit 31, so layer 31 is
    /// skipped too.
    /// </summary>
    private readonly int ignorePlayerLayer = ~(1 << 6) & int.MaxValue;
    private bool leftWallcheck = false;
    private bool wasSlideBoostTriggeredOnce = false;
    private bool slideBoostOnCooldown = false;
    private bool movementBlocked = false;

    // components
    private Collider2D ownCollider;
    private Rigidbody2D rb;
    private VelocityHistory velHistory;

    #endregion

    #region Public Fields

    public Vector2 Speed => rb.linearVelocity;
    public int JumpsAvailable { get; private set; }
    #endregion

    #region Methods

    /// <summary>
    /// Needs Collider2D, Rigidbody2D, a PlayerInput with a "movement" action and VelocityHistory on
    /// the same object; later code uses them without null checks.
    /// </summary>
    void Start()
    {
        // Get Components
        ownCollider = GetComponent<Collider2D>();
        rb = GetComponent<Rigidbody2D>();
        MovementInputAction = GetComponent<PlayerInput>().actions["movement"];
        velHistory = GetComponent<VelocityHistory>();
    }

    #region Callbacks

    public void OnJumpPressed(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            // Jump
            if (JumpsAvailable > 0)
            {
                // A jump is spent before the wall check; JumpsAvailable is only refilled to
                // JumpCount in FixedUpdate while OnGround or OnWall.
                JumpsAvailable--;
                if (OnWall)
                {
                    // Zeroing vertical speed first makes the impulse give the same height whether
                    // the character is falling or rising.
                    rb.linearVelocityY = 0;

                    // Picks the largest-magnitude velocity of the last 20 physics ticks, so speed
                    // lost on hitting the wall is reused. Example: 12 before the wall gives a push
                    // of 12 * 1.5 = 18; below 9, a fixed 20 is used. A fast fall can win the
                    // magnitude test with a small x and take the fixed branch.
                    Vector2 maxWallJumpVelocity = velHistory.GetMaxOfPastFrames(20).Abs();

                    // -localScale.x points away from the side the character faces.
                    if (maxWallJumpVelocity.x >= 9f)
                        rb.AddForce(new Vector2(maxWallJumpVelocity.x * -transform.localScale.x * 1.5f, JumpForce), ForceMode2D.Impulse);
                    else
                        rb.AddForce(new Vector2(20f * -transform.localScale.x, JumpForce), ForceMode2D.Impulse);

                    BlockMovementTicks(10); // block movement because the character is still inside the wall, and the inputs can cancel the force

                    // This flips the player when looking at the wall, and jumping away from the wall, this makes to challenging
                    // but also super flashy and fun to mess with, give it a try!
                    if (DoEZWalljump) FlipPlayer();
                }
                else
                {
                    rb.linearVelocityY = 0;
                    rb.AddForce(Vector2.up * JumpForce, ForceMode2D.Impulse);
                }
                // Jumps rise at gravity 2; FixedUpdate sets 3 once vertical speed is zero or less,
                // and releasing jump sets 3 early for a shorter jump when DoVariableJumpHight is
                // on.
                rb.gravityScale = 2f;
            }
        }
        else if (context.canceled)
        {
            // When jump key isnt pressed, fall harder
            if (DoVariableJumpHight)
                rb.gravityScale = 3f;
        }
    }

    public void OnSlidePressed(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            // Save last velocity for carrying it over platforms
            IsSliding = true;

            // No boost is given here in the air; FixedUpdate triggers it when OnGround changes
            // while sliding.
            if (OnGround)
            {
                SlideBoost();
            }
        }
        else if (context.canceled)
        {
            OnSlideCanceled();
        }
    }

    private void OnSlideCanceled()
    {
        // Clearing this allows one boost on the next slide. AbortVelocitySave only zeros the
        // limit, so velocitySave ends on the next tick count.
        wasSlideBoostTriggeredOnce = false;
        IsSliding = false;
        AbortVelocitySave();
    }
    #endregion

    #region Veloctiy Save

    /// <summary>
    /// Restarts from zero and replaces any running block rather than extending it.
    /// </summary>
    public void BlockMovementTicks(int frames)
    {
        movementBlocked = true;
        movementBlockTicks = 0;
        movementblockFrameLimit = frames;
    }

    public void StartCoyoteTimeTicks(int frames)
    {
        // Marked used so GroundCheck starts no new window until ground is touched again; OnGround
        // stays true until this window expires.
        usedCoyoteTime = true;
        CoyoteTimeTicks = 0;
        CoyoteTime = true;
        internalCoyoteTimeFrameLimit = frames;
    }

    /// <summary>
    /// Start the coyote time timer, that let the character stay in the air for the given ticks, even after exiting the platform
    /// </summary>
    public void StartCoyoteTimeTicks()
    {
        StartCoyoteTimeTicks(Mathf.RoundToInt(CoyoteTimeLimit / Time.fixedDeltaTime));
    }


    /// <summary>
    /// Starts a timer of the given ticks, where the velocity gets saved
    /// Use this to save the current velocity
    /// </summary>
    /// <param name="ticks">Frames until the save timer ends</param>
    public void SaveVelocityTime(int ticks)
    {
        velocitySave = true;
        internalVelocitySaveTimeFrameLimit = ticks;
        velocitySaveTicks = 0;
    }

    /// <summary>
    /// Starts a timer of the given sec, where the velocity gets saved
    /// Use this to save the current velocity
    /// </summary>
    /// <param name="secounds">convd into frames</param>
    public void SaveVelocityTime(float secounds)
    {
        SaveVelocityTime(Mathf.RoundToInt(secounds / Time.fixedDeltaTime));
    }

    /// <summary>
    /// Starts the velocity save timer which saves the velocity for the given variable ( velocitySaveLimit (secs) )
    /// </summary>
    public void SaveVelocityTime()
    {
        SaveVelocityTime(Mathf.RoundToInt(velocitySaveLimit / Time.fixedDeltaTime));
    }

    private void StartSlideBoostCooldown()
    {
        slideBoostCooldown = 0;
        slideBoostOnCooldown = true;
    }

    /// <summary>
    /// Add additional ticks to the velocity save timer
    /// </summary>
    /// <param name="ticks"></param>
    public void AddSaveVelocityTime(int ticks)
    {
        // Extends a running save; if none runs, starts one lasting just these ticks.
        if (!velocitySave) SaveVelocityTime(ticks);
        else
            internalVelocitySaveTimeFrameLimit += ticks;
    }

    /// <summary>
    /// Aborts the set velocity save count down, so it ends instantly
    /// </summary>
    public void AbortVelocitySave()
    {
        internalVelocitySaveTimeFrameLimit = 0;
    }


    #endregion

    #region Flip

    /// <summary>
    /// flips the player to the is/should
    /// </summary>
    /// <param name="should"></param>
    public void FlipPlayerRight(bool should)
    {
        // Scale is reset to exactly (±1, 1, 1); wall jumps and the wall probe use localScale.x as
        // a unit direction.
        Vector3 dir = new(should ? 1 : -1, 1, 1);
        transform.localScale = dir;
    }

    /// <summary>
    /// Toggles the Player's flip
    /// </summary>
    public void FlipPlayer()
    {
        transform.localScale = new Vector3(transform.localScale.x * -1, 1, 1);
    }

    #endregion

    /// <summary>
    /// Main movement logic
    /// </summary>
    void FixedUpdate()
    {
        // Read the current _Movement Input / D-Pad
        MovementInput = new Vector2(MovementInputAction.ReadValue<float>(), 0);

        // flags
        bool hasLanded = false;
        // OnGround before this tick's checks. hasLanded is true whenever it changes, including on
        // leaving ground after coyote time, not only on landing.
        bool groundState = OnGround;

        // Flip the player, to the current direction only when walking
        if (MovementInput != Vector2.zero && !OnWall)
            FlipPlayerRight(MovementInput.x > 0);

        // Fall harder after reaching top of the jump
        if (rb.linearVelocityY <= 0)
            rb.gravityScale = 3f;

        #region Ticks
        // Runs before GroundCheck: an expired coyote window clears OnGround, and GroundCheck sets
        // it again if ground is still under.
        UpdateTicks();
        #endregion

        #region Checks

        // These checks require calculations that would otherwise be needed twice if executed inside the movement calls
        GroundCheck();
        SlopeCheck();
        // Reads OnGround and OnSlope, so it must follow the two checks above.
        WallSlideCheck();

        #endregion

        #region Logic

        // Player Movement is blocked after entering walls to prevent dumb inputs from cancelling the wall jump force
        if (DoMovementBlocking && movementBlocked)
            MovementInput = Vector2.zero;

        // Flags
        hasLanded = groundState != OnGround;

        // Edge case: slows the max downwards camera falling sped when wallsliding
        if (OnWall)
            rb.linearVelocityY = Mathf.Max(-2f, rb.linearVelocityY);

        // Reset Jumps
        if (OnGround || OnWall)
            JumpsAvailable = JumpCount;

        #region Velocity Save

        // If the player sliding down a slope, and stop the slide, he will carry into the air with all his energy, this doesnt work that well for spikes.
        // After that it will act as coyote time
        if (IsSliding && OnSlope)
        {
            // accel
            if (!hasLanded)
                AddSaveVelocityTime(1);

            // deaccel
            else if (hasLanded && OnGround)
                SaveVelocityTime(1f);
        }

        #endregion

        #region Slide Boost

        // Slide boost for speedstuffs ^^
        if (hasLanded && IsSliding)
        {
            // SlideBoost returns early if it was already used this slide or is on cooldown.
            SlideBoost();
        }

        #endregion

        if (IsSliding && !velocitySave && OnGround)
        {
            IsAccel = false;
            // Friction proportional to horizontal speed: 0.25 * 10 = 2.5 per unit, e.g. a force of
            // -20 at 8 units/s.
            rb.AddForce(0.25f * deccelRate * -rb.linearVelocity.x * Vector2.right);
        }

        #region Movement

        // Wait for velocity save to finish
        if (!IsSliding && !velocitySave && OnGround)
            WalkLogic();

        // If not on ground apply air physics
        else if (!OnGround)
            AirMovement();

        // forcing a deccelerate after dacceleration, because stopping a slide while rolling down a slide just feels bad
        // this will also stop the slide, when the player lands in a hole ( a 1x1 block hole ), this may need some reworks
        if (Mathf.Abs(rb.linearVelocityX) <= .2f && IsSliding && Mathf.Abs(rb.linearVelocityY) <= .2f)
            OnSlideCanceled();

        #endregion

        #endregion
    }
    #endregion
    #region move logic sections

    /// <summary>
    /// Runs the walking forces for the walking logic
    /// </summary>
    void WalkLogic()
    {
        float backwardsDeccel = 1;
        float targetVelocityX = MovementInput.x * MovementSpeed;

        // This fixed the weird slide acceleration after sliding, the player slides a bit left or right and then moves back
        // in the direction he is facing
        float velDif = targetVelocityX - rb.linearVelocity.x;

        // only applies when an actual movement force is applied
        if (Mathf.Sign(targetVelocityX) != Mathf.Sign(velDif) && targetVelocityX != 0 && velocitySave)
            velDif *= 0;

        // Are we Accelerating ?
        IsAccel = (Mathf.Abs(targetVelocityX) > .01f || OnSlope) || velocitySave;

        // The force is the speed gap times the rate: from 3 to a target of 13, 10 * 5 = 50. On a
        // slope SlopeAngle has length 2, which doubles it.
        float accelRate = (IsAccel) ? runAccel : (deccelRate * backwardsDeccel);
        float movement = velDif * accelRate;

        // SlopeAngle is the surface tangent, (1, 0) on flat ground, so the force follows the
        // slope.
        rb.AddForce(movement * SlopeAngle);
    }

    /// <summary>
    /// Air movement logic
    /// Finishes movements over time
    /// </summary>
    void AirMovement()
    {
        // Used to clamp the movement speed to the set MaxSpeed
        float curSpeed = rb.linearVelocityX;
        // Steering only runs while |v + input * MovementSpeed| - 2 <= MovementSpeed. With input 1
        // and MovementSpeed 13, v = 2 passes (15 - 2 = 13) but v = 3 does not, while speed against
        // the input passes up to 28.
        float speedWithInput = (curSpeed + MovementInput.x * MovementSpeed);

        // caps the speed at the current Speed
        if (MovementInput.x != 0 && (Mathf.Abs(speedWithInput) - 2f) <= MovementSpeed)
        {
            float targetVelocityX = MovementInput.x * MovementSpeed;
            float velDif = targetVelocityX - rb.linearVelocity.x;

            // Apply an acceleration
            float movement = velDif * runAccel;

            rb.AddForce(movement * Vector2.right);
        }

        // slows down the player in the air, to enable controls after exiting a wall jump and use DoMovementBlocking
        if (MovementInput.x == 0)
        {
            // A constant drag of deccelRate against the current direction, independent of speed,
            // and none at rest.
            float movement = -System.Math.Sign(rb.linearVelocityX) * deccelRate;
            rb.AddForce(Vector2.right * movement);
        }
    }

    #endregion
    #region Utils

    /// <summary>
    /// Each timer advances once per FixedUpdate and ends when its count reaches the limit, so a
    /// limit of 0 or 1 ends on the first tick. Velocity save and coyote time end on the first tick
    /// while their Do flag is off.
    /// </summary>
    private void UpdateTicks()
    {
        // velocity save timer
        if (velocitySave)
        {
            velocitySaveTicks++;

            if (velocitySaveTicks >= internalVelocitySaveTimeFrameLimit || !DoVelocitySave)
            {
                velocitySave = false;
            }
        }

        // Coyoute time timer
        if (CoyoteTime)
        {
            CoyoteTimeTicks++;

            if (CoyoteTimeTicks >= internalCoyoteTimeFrameLimit || !DoCoyoteTime)
            {
                CoyoteTime = false;
                OnGround = false;
            }
        }

        // slideboosting
        if (slideBoostOnCooldown)
        {
            slideBoostCooldown++;

            if (slideBoostCooldown >= slideBoostCooldownLimit)
            {
                slideBoostOnCooldown = false;
            }
        }

        // movement block timer
        if (movementBlocked)
        {
            movementBlockTicks++;

            if (movementBlockTicks >= movementblockFrameLimit)
            {
                movementBlocked = false;
            }
        }
    }

    /// <summary>
    /// Determines current Slope the character is on
    /// </summary>
    private void SlopeCheck()
    {
        // When disabled, OnSlope and SlopeAngle keep their last values.
        if (!DoSlopeCalculation) return;

        // This is the surface vector that will be applied (if a hit is detected?)
        SlopeAngle = Vector2.right;

        // This ensures the player is on ground and not on a platform that shoudlnt be on slope movement, like corners, not used for now
        Vector3 playerOrigin = ownCollider.bounds.min + new Vector3(.5f, .1f, 0);

        // Ceck
        RaycastHit2D hit = Physics2D.Raycast(playerOrigin, Vector2.down, 0.6f, ignorePlayerLayer);

        // The ray starts 0.5 right of and 0.1 above the collider's bottom-left and reaches 0.5
        // below it. Normals are rounded to 2 decimals, so one within about 0.005 of straight up
        // counts as flat; a miss has no collider and is never a slope.
        OnSlope = false;

        // Debug ... why tho?>
        Debug.DrawRay(hit.point, hit.normal, Color.blue);

        // ||| Explanis |||
        // Normalises the normale to get the angle,
        // "RoundToPoint" rounds the normale to x decimal places
        // Reverses the x normale to make it clockwise gradient in the right direction

        OnSlope = RoundToPoint(hit.normal) != Vector2.up && hit.collider != null;

        // Normalises the angle to calc the speed
        if (OnSlope)
        {
            // The normal turned a quarter clockwise, pointing rightward along the surface, with
            // length 2. Example: normal (-0.71, 0.71) gives (1.41, 1.41).
            SlopeAngle = new Vector2(hit.normal.y, -hit.normal.x).normalized * 2f;

            // Guard against edge case;
            if (SlopeAngle == Vector2.zero) SlopeAngle = Vector2.right;

            Debug.DrawRay(hit.point + hit.normal, transform.lossyScale.x * SlopeAngle, Color.cyan);
        }

    }

    /// <summary>
    /// Check if the player is on ground
    /// </summary>
    private void GroundCheck()
    {
        // Edge Errors could occur, that may need addressing in very weird cases idk 0.o 

        // Sets the origin for the check
        Vector3 areaTopLeft = ownCollider.bounds.min + new Vector3(.03f, .1f, 0);
        // The area spans x 0.03 to 0.7 from the collider's left edge and y from 0.1 above to 0.1
        // below its bottom.
        Vector3 areaBottomRight = ownCollider.bounds.min + new Vector3(.7f, -.1f, 0);

        // Ground Check
        Collider2D col = Physics2D.OverlapArea(areaTopLeft, areaBottomRight, ignorePlayerLayer);

        // Visual
        Debug.DrawLine(ownCollider.bounds.min, ownCollider.bounds.min + new Vector3(0.7f, 0, 0), Color.magenta);

        // Off ground coyote time
        if (col == null && !CoyoteTime && !usedCoyoteTime)
        {
            // Starts once per airborne spell; OnGround is not cleared here but when the window
            // expires.
            StartCoyoteTimeTicks();
        }

        // Enter ground state
        else if (col != null)
        {
            OnGround = true;
            usedCoyoteTime = false;
        }
    }

    /// <summary>
    /// Wallslide Check
    /// </summary>
    private void WallSlideCheck()
    {
        // Abort running this function
        if ((OnGround || OnSlope || !DoWallSliding) || IsSliding)
        {
            // false the hindering check for leaving the wall
            leftWallcheck = false;
            // Ground, slopes, slides or the disabled flag always clear the wall state.
            OnWall = false;

            return;
        }

        // Players ORIGIN point for the raycast + Scaling + facing direction
        OnWall = Physics2D.OverlapCircle(transform.position + (transform.localScale.x * new Vector3(0.5f, 0)), 0.1f, ignorePlayerLayer) || leftWallcheck;
    }

    /// <summary>
    /// Add a horizontal boost that directs in the direction of the player, only works when the player is driving down stuff
    /// </summary>
    private void SlideBoost()
    {
        // limits boosting to one for each slide
        if (wasSlideBoostTriggeredOnce || slideBoostOnCooldown) return;

        // Set before the impulse, so a zero input still uses up the boost and starts the save and
        // the cooldown.
        wasSlideBoostTriggeredOnce = true;

        // The one-second save (50 ticks at a 0.02 s step) keeps WalkLogic and ground friction from
        // absorbing the boost.
        SaveVelocityTime(1f);
        StartSlideBoostCooldown();

        // might need to add slope calc
        rb.AddForce(MovementInput.x * slideBoost * Vector3.right, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Rounds the floating-point numbers like 0.78282828 to a more digestible 0.79
    /// Additional Precision needed to make sure the Lethals points don't get missed
    /// </summary>
    /// <param name="vec"></param>
    /// <returns></returns>
    public Vector2 RoundToPoint(Vector2 vec, int precision = 2)
    {
        // System.Math.Round rounds halves to even by default.
        return new Vector2((float)System.Math.Round(vec.x, precision), (float)System.Math.Round(vec.y, precision));
    }

    #endregion
}
