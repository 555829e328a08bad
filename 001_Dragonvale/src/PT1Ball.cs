/*
 * Flies a tossed ball along a scripted arc toward the first basket, then hands it to 2D physics
 * with a velocity chosen by where the arc ends. Each frame in the Tossed state, flightArc moves
 * the ball in x, y and z, and setScale shrinks it with depth. When normalized time reaches 1,
 * doCollision compares the ball's x with the two rim edges stored at launch and picks one of four
 * release paths. toss must run first, because it sets the state and the launch values that
 * flightArc reads. Hits and misses reach the manager at most once per toss, guarded by
 * m_shot_recorded and m_destined_to_miss.
 */
using UnityEngine;

using Swrve.ResourceManagement;
using DarkTonic.MasterAudio;

public class PT1Ball : BallBehavior
{	
	private float m_start_scale;
	private float m_final_scale;
	private float m_ball_time;
	private Vector3 last_position;
	private Vector3 release_velocity;
	private bool m_destined_to_miss;
	
	/* Launch Model Attributes */
	private float m_ball_mid;
	private float m_ball_end;
	private float m_wind_accel_rate;
	private float m_active_wind;
	private Vector3[] m_land_anim;
	/* End Launch Model Attributes */
	
	// Collision Attributes
	private float[] m_collision; 
	
	/* Single Basket Colllisions */
	private float m_basket_half_width;
	private float m_basket_half_height;
	private float g; // use gravity to calculate ball release velocity angle
	// End Collision Attributes
	
	
	void Start ()
	{
		// Stored as a positive magnitude so the rim bounces can multiply it directly into an
		// upward speed.
		g = -Physics2D.gravity.y;
		sharedStart();
	}
	
	void Update() {
		if (m_state == BallState.Tossed) {
			flightArc();
			setScale();
		}
	}

	public override void toss(Vector2 swipe_direction) {	
		// Any of these guards drops the swipe, and m_has_been_tossed is set before any other work,
		// so a second swipe on the same ball is ignored.
		if (!m_manager.TossingPermitted)
			return;
		if (m_entering_scene)
			return;
		if (m_has_been_tossed)
			return;
		m_has_been_tossed = true;
		
		// Inject Perfect Swipe in between if aim-assist resource is live
		float assist_amt = SwrveManager.getResourceAttributeFloat("aim_assist", "assist_amount");
		
		// Get the angle of the throw
		float throw_angle = -Mathf.Atan2(swipe_direction.x, swipe_direction.y);
		// With assist 6 the window is pi/4 (45 degrees), and with assist 3 it is pi/8. A swipe
		// inside the window is rotated by half its difference, landing halfway to the perfect
		// angle, while a swipe outside keeps its own angle.
		if (assist_amt > 0) {
			float perfect_swipe_angle = m_manager.getPerfectSwipeAngle();
			
			// How far away from the perfect swipe angle was the swipe taken?
			float angle_diff = perfect_swipe_angle - throw_angle;
			
			// Assuming aim_assist is out of 6, we want to have a total range of 90-45 (45 degrees)
			float cutoff_threshold = (assist_amt/6.0f) * (Mathf.PI/4.0f);
			
			// ARBITRARY: Interpolate between the user's angle & the perfect swipe angle
			if (Mathf.Abs(angle_diff) < cutoff_threshold)
				swipe_direction = Quaternion.Euler(0, 0, (angle_diff*0.5f)*Mathf.Rad2Deg) * swipe_direction;
		}
		
		m_ball_time = 0;
		m_state = BallState.Tossed;
		m_destined_to_miss = false;
		m_shot_recorded = false;
		
		MasterAudio.PlaySoundAndForget("swipe_normal_object");
		launchPT1Ball(swipe_direction.normalized);
		// The manager receives the unassisted angle, not the corrected direction.
		m_manager.swipeComplete(throw_angle);
	}
	
	public override void cleanupBall() {
		updateRewindBallStartPos();
		sharedCleanupBall(false);
	}
	
	public override void recordAsHit(BasketBehavior basket)
	{
		// A shot already judged a rim-out or air-ball in doCollision cannot turn into a hit if it
		// later touches the basket.
		if (m_destined_to_miss)
			return;
		
		if (m_shot_recorded)
			return;
		m_in_basket = true;
		m_shot_recorded = true;
		m_manager.recordHit(basket, this);
		Invoke("cleanupBall", 0.5f);
	}
	
	public override void recordAsMiss()
	{
		if (m_shot_recorded) {
			Debug.Log("NOPE, already recorded");
			return;
		}
		m_shot_recorded = true;
		m_manager.recordMiss(this);
		Invoke("cleanupBall", 0.5f);
	}
	
	public float setScale()
	{
		return setScale(transform.position.z);
	}
	
	public override float setScale(float ball_z)
	{
		// Scale drops linearly with depth: with the basket at z 7, the ball is 0.95 at launch (z
		// 0.5) and 0.25 at the end of the arc (z 7.5).
		float new_scale = 1.0f - (ball_z / (m_basket.transform.position.z + 3.0f));
		transform.localScale = new Vector3(new_scale, new_scale, 1);
		return new_scale;
	}
	
	/* Launch Models */
	private void launchPT1Ball(Vector2 dir) {
		// Let's do a parabola in 2D, real easy!
		m_wind_accel_rate = m_manager.Wind;
		m_active_wind = 0;
		
		this.m_animator.SetTrigger("Launch");
		
		// For a normalized dir, length is 6*dir.y, so m_ball_mid works out to 6*|dir.x| with
		// dir.x's sign; for example, dir (0.6, 0.8) gives length 4.8 and mid 3.6.
		float length = Vector2.Dot (dir*6.0f, new Vector2 (0, 1));
		
		m_ball_mid = Mathf.Sqrt (6.0f*6.0f - length*length)*(dir.x < 0 ? -1 : 1);
		m_ball_end = WIND_POWER * m_wind_accel_rate  / 6.0f * (m_active_wind != 0 ? -1 : 1);
		
		m_manager.m_rewind_state.mid_x = m_ball_mid;
		m_manager.m_rewind_state.end_x = m_ball_end;
		
		chooseBasket();
		m_collision = new float[2];
		m_basket_half_width = m_basket.half_width;
		m_basket_half_height = m_basket.center_to_top;
		// The rim edges are the basket's x plus and minus its half width, fixed at launch and read
		// later by doCollision.
		m_collision[0] = m_basket.transform.position.x - m_basket_half_width; // left rim
		m_collision[1] = m_basket.transform.position.x + m_basket_half_width; // right rim
	}
	
	private void chooseBasket() {
		m_basket = m_manager.m_baskets[0];
	}
	
	private bool checkRimCollision(float rim_position, float ball_pos, float rim_width) {
		float d_rim = ball_pos - rim_position;
		// True when the ball's x is within half of rim_width of the rim. doCollision passes twice
		// the ball's scale as the width, so the test reaches one scale unit to either side.
		if (Mathf.Abs(d_rim) < rim_width/2)
			return true; // collision : true
		return false;
	}
	
	private void doCollision() {
		Vector3 release_location = transform.position;
		recordReleaseLocation();
		float ball_width = setScale()*2;
		bool in_basket = (release_location.x >= m_collision[0] && release_location.x <= m_collision[1]);
		bool rim_collision = checkRimCollision(m_collision[0], release_location.x, ball_width) || checkRimCollision(m_collision[1], release_location.x, ball_width);
		// Launch Models:
		
		m_animator.SetTrigger("Release");
		
		// The four branches cover every combination of the two flags, so exactly one release path
		// runs.
		if (in_basket && !rim_collision) { // Hit Backboard going In
			MasterAudio.PlaySoundAndForget("In");
			bounceOffBackboard();
		}
		if (in_basket && rim_collision) { // Hit Backboard - rim going In
			MasterAudio.PlaySoundAndForget("BounceIn");
			bounceOffRimIntoBasket();
		}
		if (!in_basket && rim_collision) { // Hit Backboard - rim out
			MasterAudio.PlaySoundAndForget("Out");
			// Setting m_destined_to_miss stops recordAsHit from counting a later basket contact,
			// and the miss is reported only after a delay.
			m_destined_to_miss = true;
			bounceOffRimOutOfBasket();
			Invoke("recordAsMiss", FLIGHT_TIME);
		}
		if (!in_basket && !rim_collision) { // Hit Backboard - about to air out
			m_destined_to_miss = true;
			cleanRelease();
			Invoke("recordAsMiss", 0.5f);
		}
	}
	
	private void bounceOffRimOutOfBasket() {
		float v_x = m_basket.transform.position.x;
		float v_y = transform.position.x;
		
		float d_bb_ball = Mathf.Abs(v_x - v_y);
		// The bounce height grows more slowly than the rim's half height. Vertical speed is g
		// times that height, and horizontal speed spreads the ball-to-center distance over twice
		// the height, directed away from the basket center.
		float height = Mathf.Pow(m_basket_half_height, 0.75f)*0.75f;
		float ud = g*height;
		float vx = d_bb_ball/(height*2);
		Vector3 rv = new Vector3(-Mathf.Sign(v_x - v_y)*vx,
								ud,
								0);
		release_velocity = rv;
		m_state = BallState.Released;
		m_collider.enabled = true;
		m_rigidbody.velocity = release_velocity;
		m_rigidbody.isKinematic = false;
	}
	
	private void bounceOffRimIntoBasket() {
		float v_x = m_basket.transform.position.x;
		float v_y = transform.position.x;
		float d_bb_ball = Mathf.Abs(v_x - v_y);
		float height = Mathf.Pow(m_basket_half_height, 0.75f)*0.75f;
		float ud = g*height;
		float vx = d_bb_ball/(height*2);
		// Uses the same speeds as the rim-out bounce, but the horizontal sign points toward the
		// basket center.
		Vector3 rv = new Vector3(Mathf.Sign(v_x - v_y)*vx,
								ud,
								0);
		release_velocity = rv;
		m_state = BallState.Released;
		m_collider.enabled = true;
		m_rigidbody.velocity = release_velocity;
		m_rigidbody.isKinematic = false;
	}
	
	private void bounceOffBackboard() {
		float v_x = m_basket.transform.position.x;
		float v_y = transform.position.x;
		// Sends the ball sideways toward the basket center at half-width speed and downward at
		// twice that speed.
		Vector3 rv = new Vector3(Mathf.Sign(v_x - v_y)
								 *1.0f
								 *m_basket_half_width,
								-2.0f*m_basket_half_width,
								0);
		release_velocity = rv;
		m_state = BallState.Released;
		m_collider.enabled = true;
		m_rigidbody.velocity = release_velocity;
		m_rigidbody.isKinematic = false;
	}
	
	private void cleanRelease() {
		// Velocity is the last frame's displacement divided by the frame time, so the ball carries
		// on with its scripted motion.
		release_velocity = (transform.position - last_position) / Time.deltaTime;
		m_state = BallState.Released;
		m_collider.enabled = true;
		Rigidbody2D r = GetComponent<Rigidbody2D>();
		r.isKinematic = false;
		m_rigidbody.velocity = release_velocity;
		m_rigidbody.isKinematic = false;
	}
	/* End Launch Models */
	
	/* Flight Models */
	private void flightArc() {
		
		
		m_ball_time += Time.deltaTime;
		float t = m_ball_time / FLIGHT_TIME;
		if (t >= 1.0f) {
			t = 1.0f;
			// Every doCollision branch sets the state to Released, so Update stops calling this
			// method after this point.
			m_ball_time = -1f;
			doCollision();
			return;
		}
		float x = 0;
		
		// A zero mid or end does not count as same sign, so it takes the two-phase path.
		bool same_sign = ((m_ball_mid > 0 && m_ball_end > 0) || (m_ball_mid < 0 && m_ball_end < 0));
		if (same_sign)
			x = t * (m_ball_mid + m_ball_end);
		else {
			// Oh, yeah, fun stuff happens.
			if (t < 0.5f) {
				// In the first half, T runs from -1 to 0, so x eases out from 0 to m_ball_mid.
				float T = t*2-1;
				x = (1 - T*T)*m_ball_mid;
			} else {
				float T = (t-0.5f)*2;
				// In the second half, T runs from 0 to 1, moving x from m_ball_mid to m_ball_mid +
				// m_ball_end.
				x = (m_ball_mid + m_ball_end) - (1 - T*T)*m_ball_end;
			}
		}
		
		float target_height = m_basket.transform.position.y + m_basket.center_to_top;
		
		// Depth grows linearly from 0.5 toward the basket's z plus 0.5.
		float z = t * m_basket.transform.position.z + 0.5f;
		float y = 0;
		// Height rises from BALL_START_POS.y to 3 units above the target at the midpoint, then
		// falls back to the target height as t nears 1.
		if (t < 0.5f) {
			t = (t - 0.5f)*2;
			y = (1 - Mathf.Pow(t, 2))*(target_height - m_manager.BALL_START_POS.y + 3f) + m_manager.BALL_START_POS.y;
		} else {
			t = (t - 0.5f)*2;
			y = (1 - Mathf.Pow(t, 2))*3 + target_height;
		}
		
		// last_position feeds cleanRelease's velocity estimate.
		last_position = transform.position;
		transform.position = new Vector3(x,y,z);
	}
}
