/*
 * Moves a voxel-world character by setting its Rigidbody velocity on each physics step from public
 * movement flags that other components set, as Mob does. It probes the World's cells with short
 * rays from probe transforms to block walls, step up ledges and stop falling. Player-tagged
 * objects wait until the world cache has started, are dropped onto the first solid cell below them
 * once, and turn their motion by the XRot yaw; other objects turn it by SideBoxes' rotation. Jump
 * arms a short upward speed that FixedUpdate decays. BoundingBox is a separate axis-aligned box
 * with containment, corner and overlap tests.
 */
using System;
using System.Linq;
using UnityEngine;

public class AABBController : MonoBehaviour
{
    /// <summary>
    /// Probe points for the rays: Bottom casts downward, and North, South, East and West cast along
    /// their own forward, back, left and right.
    /// </summary>
    public Transform BoundingBox_Bottom;
    public Transform BoundingBox_North;
    public Transform BoundingBox_South;
    public Transform BoundingBox_East;
    public Transform BoundingBox_West;
    public Transform BoundingBox_Top;
    /// <summary>
    /// For the player this is turned to the XRot yaw each step; for other objects its rotation
    /// turns the local move into world space.
    /// </summary>
    public Transform SideBoxes;

    World world;

    /// <summary>
    /// Horizontal and flying speed in units per second, written straight into the velocity.
    /// </summary>
    public float moveSpeed = 5f;
	/// <summary>
	/// Height added to the position on each step while a one-block ledge lies ahead, so a step is
	/// climbed over several steps, e.g. four steps at 0.25.
	/// </summary>
	public float ClimbAmount = 0.25f;
    /// <summary>
    /// A constant downward speed, not an acceleration: when not flying and not jumping, vertical
    /// velocity is -Gravity until the ground probe zeroes it.
    /// </summary>
    public float Gravity = 15f;

    /// <summary>
    /// Yaw in degrees, wrapped toward [-180, 180) by FixedUpdate; YRot is the pitch, clamped to
    /// [-90, 90].
    /// </summary>
    public float XRot = 0f;
    public float YRot = 0f;

    /// <summary>
    /// Current upward speed of a jump; zero means no jump is running, which Jump requires before
    /// starting another.
    /// </summary>
    private float jumpAmount = 0f;

    /// <summary>
    /// Jump length in milliseconds, measured from lastJump in wall-clock time rather than physics
    /// time.
    /// </summary>
    private int jumpDuration;
    private DateTime lastJump = DateTime.Now;

    /// <summary>
    /// When set, gravity is skipped and MOVING_UP and MOVING_DOWN drive vertical motion.
    /// </summary>
    public bool Flying = false;

    /// <summary>
    /// Forwards wins over backwards, and left wins over right, when both are set, because
    /// FixedUpdate tests them with if/else.
    /// </summary>
    public bool MOVING_FORWARDS = false;
    public bool MOVING_BACKWARDS = false;
    public bool MOVING_LEFT = false;
    public bool MOVING_RIGHT = false;
	
	public bool MOVING_UP = false;
    public bool MOVING_DOWN = false;
	
	/// <summary>
	/// Set by CheckSpawn once a solid cell is found below the player.
	/// </summary>
	bool spawned;

    void Start()
    {
        // Requires a GameObject named World with a World component; every probe and block lookup
        // goes through it.
        world = GameObject.Find("World").GetComponent<World>();
    }
    
    void FixedUpdate()
	{

			// No velocity is written for the player until the world cache reports that it has
			// started.
			if (this.gameObject.tag == "Player" && !world.Cache.Started)
            return;

		// The player is dropped onto the ground once, when the cache has started.
		if (this.gameObject.tag == "Player" && !spawned)
			CheckSpawn();


		// Pitch is clamped, not wrapped.
		if (YRot < -90)
			YRot = -90;

		if (YRot > 90)
			YRot = 90;

		// Yaw is wrapped by a single 360 step, e.g. 190 becomes -170 and -185 becomes 175.
		if (XRot < -180)
			XRot += 360;

		if (XRot >= 180)
			XRot -= 360;
		
		// Keeps the side probes facing the player's heading so the wall rays point where the
		// player walks.
		if (this.gameObject.tag == "Player")
		SideBoxes.rotation = Quaternion.Euler(new Vector3(0, XRot, 0));

		// move is in the character's local frame (z forward, x right); adjustedMove is its
		// world-space version and stays zero for the player when nothing moves.
		Vector3 move = new Vector3(0, 0, 0);
		Vector3 adjustedMove = new Vector3(0, 0, 0);

        if (Flying == false)
            move.y -= Gravity;

        // While a jump runs, its speed replaces gravity and drops by 0.5 per physics step, e.g.
        // Jump(10) gives 9.5, 9, 8.5 and so on; after jumpDuration ms, or once it reaches zero,
        // gravity applies again.
        if (jumpAmount > 0)
        {
            TimeSpan span = DateTime.Now - lastJump;

            if (span.TotalMilliseconds > jumpDuration)
            {
                jumpAmount = 0;
            }
            else
            {
                jumpAmount -= 0.5f;
                move.y = jumpAmount;
            }
        }

        if (MOVING_FORWARDS)
        {
            // Speed is set first and zeroed below if the probe finds an obstacle.
            move.z = moveSpeed;

            RaycastHit hit = new RaycastHit();

            Ray ray_north = new Ray(BoundingBox_North.transform.position, BoundingBox_North.transform.TransformDirection(Vector3.forward));
            
            // Walks the cells within one unit ahead of the north probe: a solid cell with two free
            // cells above it is a ledge to climb, and otherwise a solid cell or a solid cell above
            // it is a wall.
            foreach (Vector3 v in world.GetCellsOnRay(ray_north, 1))
            {
                int bottom_block = world.GetBlock(v);
                int bottom_block_above = world.GetBlock( new Vector3(v.x, v.y+1, v.z) );
                int bottom_block_above2 = world.GetBlock(new Vector3(v.x, v.y + 2, v.z));

                // Climbing moves the transform directly and the scan goes on, so forward speed is
                // kept while stepping up.
                if (bottom_block != (int)BlockType.None && bottom_block_above == (int)BlockType.None && bottom_block_above2 == (int)BlockType.None)
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y + ClimbAmount, transform.position.z);
                }
                else if (bottom_block != (int)BlockType.None || bottom_block_above != (int)BlockType.None)
                {
                    // A wall stops forward motion only, and the first blocking cell ends the scan.
                    move.z = 0;
                    break;
                }
            }
        }
        else if (MOVING_BACKWARDS)
        {
            move.z = -moveSpeed;

            RaycastHit hit = new RaycastHit();

            // Same ledge and wall test as forwards, using the south probe pointing back.
            Ray ray_south = new Ray(BoundingBox_South.transform.position, BoundingBox_South.transform.TransformDirection(Vector3.back));

            foreach (Vector3 v in world.GetCellsOnRay(ray_south, 1))
            {
                int bottom_block = world.GetBlock(v);
				int bottom_block_above = world.GetBlock( new Vector3(v.x, v.y+1, v.z) );
				int bottom_block_above2 = world.GetBlock( new Vector3(v.x, v.y+2, v.z) );

				if (bottom_block != (int)BlockType.None && bottom_block_above == (int)BlockType.None && bottom_block_above2 == (int)BlockType.None)
				{
					transform.position = new Vector3( transform.position.x, transform.position.y + ClimbAmount, transform.position.z );
				}
				else if (bottom_block != (int)BlockType.None || bottom_block_above != (int)BlockType.None)
				{
                    move.z = 0;
                    break;
                }
            }
        }

        if (MOVING_LEFT)
        {
            move.x = -moveSpeed;

            RaycastHit hit = new RaycastHit();
            Ray ray_west = new Ray( BoundingBox_West.transform.position, BoundingBox_West.transform.TransformDirection(Vector3.left));

            // Sideways probes test only the cell and the one above it, so sideways motion never
            // climbs; either one being solid stops x motion.
            foreach (Vector3 v in world.GetCellsOnRay(ray_west, 1))
            {
                int bottom_block = world.GetBlock(v);
                int bottom_block_above = world.GetBlock(new Vector3(v.x, v.y + 1, v.z));

                if (bottom_block != (int)BlockType.None || bottom_block_above != (int)BlockType.None)
                {
                    move.x = 0;
                    break;
                }
            }
        }
        else if (MOVING_RIGHT)
        {
            move.x = moveSpeed;

            RaycastHit hit = new RaycastHit();
            // Mirror of the left case, using the east probe.
            Ray ray_east = new Ray( BoundingBox_East.transform.position, BoundingBox_East.transform.TransformDirection(Vector3.right));

            foreach (Vector3 v in world.GetCellsOnRay(ray_east, 1))
            {
                int bottom_block = world.GetBlock(v);
                int bottom_block_above = world.GetBlock(new Vector3(v.x, v.y + 1, v.z));

                if (bottom_block != (int)BlockType.None || bottom_block_above != (int)BlockType.None)
                {
                    move.x = 0;
					break;
                }
            }
        }
		
		if (Flying)
		{
			// Pressing up and down together cancels out.
			if (MOVING_UP)
			{
				move.y += moveSpeed;
			}
			
			if (MOVING_DOWN)
			{
				move.y -= moveSpeed;
			}
		}


        // Only downward motion is checked against the ground, so upward jump or flying speed
        // passes this test untouched.
        if (move.y < 0)
        {

            RaycastHit hit = new RaycastHit();

            Ray ray_bottom = new Ray(BoundingBox_Bottom.transform.position, BoundingBox_Bottom.transform.TransformDirection(Vector3.down));

            // Any solid cell within one unit below the bottom probe counts as ground and stops the
            // fall for this step.
            foreach (Vector3 v in world.GetCellsOnRay(ray_bottom, 1))
            {
                int bottom_block = world.GetBlock(v);

                if (bottom_block != (int)BlockType.None)
                {
                    move.y = 0;
                    break;
                }
            }
        }


		// Non-player objects take their heading from SideBoxes' current rotation.
		if (this.gameObject.tag != "Player")
		{
        	adjustedMove = SideBoxes.transform.rotation * move;
		}
		else
		{
		// Player motion is turned by yaw only, so looking up or down does not tilt walking.
		if (move.sqrMagnitude > 0)
			adjustedMove =  Quaternion.Euler(new Vector3(0, XRot, 0)) * move;
		}
		
		// Velocity is replaced, not added to, on each step, so velocity from collisions or other
		// scripts does not carry over between steps.
		GetComponent<Rigidbody>().velocity = new Vector3 (adjustedMove.x,adjustedMove.y,adjustedMove.z);
    }
    
    /// <summary>
    /// Scans up to 100 cells down from the bottom probe and places the character on the first solid
    /// one: a cell at (3, 10, 7) puts it at (3.5, 11.5, 7.5), centred on x and z. If none is found,
    /// spawned stays false and FixedUpdate tries again on the next step.
    /// </summary>
    void CheckSpawn()
    {
		    RaycastHit hit = new RaycastHit();

            Ray ray_bottom = new Ray(BoundingBox_Bottom.transform.position, BoundingBox_Bottom.transform.TransformDirection(Vector3.down));
            
            Vector3 lastV = Vector3.zero;

            foreach (Vector3 v in world.GetCellsOnRay(ray_bottom, 100))
            {
                int bottom_block = world.GetBlock(v);

                if (bottom_block != (int)BlockType.None)
                {
                	transform.position = new Vector3(v.x + 0.5f, v.y + 1.5f, v.z + 0.5f);
                	world.LoadChunksAroundPlayer();
					Debug.Log("Spawned");
					spawned = true;
                	break;
                }
                
                lastV = v;
            }
    }

    /// <summary>
    /// Jump with the default starting speed of 10.
    /// </summary>
    public void Jump()
    {
        this.Jump(10);
    }

    /// <summary>
    /// Starts a jump only when the cells one and two above the character's column are free, no jump
    /// is running, and the cell below the bottom probe is solid; x and z are floored to pick the
    /// column, and y is not.
    /// </summary>
    public void Jump(int amount)
    {
        Vector3 v = new Vector3( Mathf.Floor(transform.position.x), transform.position.y + 1, Mathf.Floor(transform.position.z) );
        int block = world.GetBlock(v);

        if (world.GetBlock(new Vector3(Mathf.Floor(transform.position.x), transform.position.y + 1, Mathf.Floor(transform.position.z))) != (int)BlockType.None)
            return;

        if (world.GetBlock(new Vector3(Mathf.Floor(transform.position.x), transform.position.y + 2, Mathf.Floor(transform.position.z))) != (int)BlockType.None)
            return;

        if (jumpAmount == 0)
        {
            // The ground test reads one unit below the bottom probe.
            v = new Vector3(Mathf.Floor(transform.position.x), BoundingBox_Bottom.position.y - 1, Mathf.Floor(transform.position.z));
            block = world.GetBlock(v);

            if (block != (int)BlockType.None)
            {
                lastJump = DateTime.Now;
                jumpAmount = amount;
                // Sets the 350 ms window that FixedUpdate measures from lastJump.
                jumpDuration = 350;
            }
        }
    }
}
//
//	A pure C# AABB implementation.
//

public class BoundingBox : IEquatable<BoundingBox>
{
	/// <summary>
	/// Every test reads Min as the low corner and Max as the high corner on each axis.
	/// </summary>
	public Vector3 Min;
	public Vector3 Max;

	public const int CornerCount = 8;

	public BoundingBox (Vector3 min, Vector3 max)
	{
		Min = min;
		Max = max;
	}

	/// <summary>
	/// Faces count as inside, e.g. a point whose x equals Max.x is contained.
	/// </summary>
	public bool Contains (Vector3 point)
	{
		//first we get if point is out of box
		if (point.x < this.Min.x || point.x > this.Max.x ||
		    point.y < this.Min.y || point.y > this.Max.y ||
				point.z < this.Min.z || point.z > this.Max.z)
		{
			return false;
		}
		else
		{
		
			return true;	
		}
	}
	
	/// <summary>
	/// Boxes are equal when both corners match under Vector3 equality.
	/// </summary>
	public bool Equals (BoundingBox other)
	{
		return (this.Min == other.Min && this.Max == other.Max);
			
	}
	
	public override bool Equals (object obj)
	{
		return (obj is BoundingBox) ? this.Equals ((BoundingBox)obj) : false;
	}

// Return 8 Corners
	public Vector3[] GetCorners ()
	{
		// Returns a new array with the back corners (z at Max) first and then the front ones.
		return new Vector3[] {
		new Vector3 (Min.x, Max.y, Max.z),		      	//	A : left top back
		new Vector3 (Max.x, Max.y, Max.z),			//	B : right top back
		new Vector3 (Max.x, Min.y, Max.z),			//	C : right bottom back
		new Vector3 (Min.x, Min.y, Max.z),			//	D : left bottom back
		new Vector3 (Min.x, Max.y, Min.z),			//	E : left top front
		new Vector3 (Max.x, Max.y, Min.z),			//	F : right top front
		new Vector3 (Max.x, Min.y, Min.z),			//	G : right bottom front
		new Vector3 (Min.x, Min.y, Min.z)			//	H : left bottom front
		};
	}

	/// <summary>
	/// Writes the same eight corners, in the same order, into the caller's array instead of
	/// creating one; entries past the eighth are left as they were.
	/// </summary>
	public void GetCorners (Vector3[] corners)
	{
		if (corners == null) {
			throw new ArgumentNullException ("corners");
		}
            
		if (corners.Length < BoundingBox.CornerCount) {
			throw new ArgumentOutOfRangeException ("corners", "Not Enought Corners");
		}
		corners [0].x = this.Min.x;
		corners [0].y = this.Max.y;
		corners [0].z = this.Max.z;
		corners [1].x = this.Max.x;
		corners [1].y = this.Max.y;
		corners [1].z = this.Max.z;
		corners [2].x = this.Max.x;
		corners [2].y = this.Min.y;
		corners [2].z = this.Max.z;
		corners [3].x = this.Min.x;
		corners [3].y = this.Min.y;
		corners [3].z = this.Max.z;
		corners [4].x = this.Min.x;
		corners [4].y = this.Max.y;
		corners [4].z = this.Min.z;
		corners [5].x = this.Max.x;
		corners [5].y = this.Max.y;
		corners [5].z = this.Min.z;
		corners [6].x = this.Max.x;
		corners [6].y = this.Min.y;
		corners [6].z = this.Min.z;
		corners [7].x = this.Min.x;
		corners [7].y = this.Min.y;
		corners [7].z = this.Min.z;
	}
	
	/// <summary>
	/// Sum of the two corner hashes, so equal boxes get equal hashes; swapping Min and Max gives
	/// the same hash as well.
	/// </summary>
	public override int GetHashCode ()
	{
		return this.Min.GetHashCode () + this.Max.GetHashCode ();
	}

//Intersection capabilities	
	public bool Intersects (BoundingBox box)
	{
		// Delegates to the ref/out overload.
		bool result;
		this.Intersects (ref box, out result);
		return result;
	}

	/// <summary>
	/// Boxes intersect when their ranges overlap on x, y and z; touching faces count, e.g. Max.x 2
	/// against Min.x 2 overlaps.
	/// </summary>
	public void Intersects (ref BoundingBox box, out bool result)
	{
		//first we check we are not intersecting
		if ((this.Max.x >= box.Min.x) && (this.Min.x <= box.Max.x)) {
			if ((this.Max.y < box.Min.y) || (this.Min.y > box.Max.y)) {
				result = false;
				return;
			}
		
		//else we test z
			result = ((this.Max.z >= box.Min.z) && (this.Min.z <= box.Max.z));
		} else {
			result = false;
		}
	}
}
