using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DarkTonic.MasterAudio;

public class PT2Ball : BallBehavior {

	
	private const float FIRE_RISE_VELOCITY = 5f;
	private const float GRENADE_EXPLOSION_RADIUS = 5f;
	private const float CORRECTIVE_AIM_POWER = 0.5f;
	private const float MAX_DT = 0.075f;

	private float m_time;
	private Vector2 m_g_up;
	private Vector2 m_g_down;
	private float m_basket_z;
	private bool m_active;
	private Vector3 m_velocity;
	private bool m_dead_on_target;
	private Vector3 last_pos;
	private Vector3 instantaneous_velocity;
	private GameObject m_attached_actor;
	private bool m_has_exploded;
	private bool m_released_from_flight;
	private bool m_right_side_up;
	private float m_average_speed;
	private bool m_underwater;
	private bool m_deferred_shot_recorded;
	private bool m_destroyed_by_impact;
	[HideInInspector]
	public List<string> m_objects_hit;

	public float LinearDamping {
		set { m_rigidbody.drag = value; }
	}
	public float AngularDamping {
		set { m_rigidbody.angularDrag = value; }
	}
	public float Restitution {
		set { }
	}

	// -- Our main toss function. Analyzes wind and swipe direction, then decides where to aim the ball
	// -- and where to send it.
	public override void toss(Vector2 swipe_direction) {
		// Each of these guards returns before m_has_been_tossed is set, so a refused swipe can be
		// retried.
		if ( !m_manager.TossingPermitted ) {
			return;
		}

		if ( m_entering_scene ) {
			return;
		}

		if ( m_has_been_tossed ) {
			return;
		}
		m_has_been_tossed = true;

		bool dramaticShot = false;

		// With several baskets a pre-aim basket is picked using the raw swipe. A basket other than
		// index 0 marks a dramatic shot, which turns off aim assist.
		if ( m_manager.m_baskets.Length > 1 ) {
			// -- determine end_x, its part of how we choose the basket.
			Vector2 direction = swipe_direction.normalized;
			float corrected_wind = m_manager.Wind * m_properties.wind_effectiveness;
			float direction_x = 6f * direction.x;
			float wind_x = WIND_POWER * corrected_wind / 6f;
			chooseBasket(direction_x + wind_x);

			if ( m_basket != m_manager.m_baskets[0] ) {
				dramaticShot = true;
			}
		}

		// Assist applies only with wind present, no vacuum, no dramatic shot and outside the
		// "Intern" level.
		float assist_amount = SwrveManager.getResourceAttributeFloat("aim_assist", "assist_amount");
		float ass_multiplier = UserdataManager.retrieveAndDiminishAAMultiplier();
		assist_amount *= ass_multiplier;
		float theta = -Mathf.Atan2(swipe_direction.x, swipe_direction.y);
		if ( assist_amount > 0 &&
		     !m_manager.m_vacuum_active && 
		     !dramaticShot && 
		     m_manager.Wind != 0 && 
		     LevelLoader.incomingLevel() != "Intern") {
			float perfect_angle = m_manager.getPerfectSwipeAngle();
			float angle_difference = perfect_angle - theta;
			// Assist window in radians. An assist of 6 gives 45 degrees and an assist of 3 gives
			// 22.5 degrees. Inside the window the swipe is turned half of the way toward the
			// perfect angle.
			float threshold = assist_amount / 6f * 45f * Mathf.Deg2Rad;
			if ( Mathf.Abs(angle_difference) < threshold) {
				swipe_direction = Quaternion.Euler(0,0,angle_difference * CORRECTIVE_AIM_POWER * Mathf.Rad2Deg) * swipe_direction;
			}
		}

		// -- determine the end x of the ball's flight. This is not the actual trajectory of the ball; that is determined next
		// -- but if we wanted to determine the trajectory, we'd need to know the end_x ahead of time for naming variables sake. That is,
		// mid_x is the influence of the direction of the swipe, while end_x is the influence of the wind alone.
		Vector2 direction_normalized = swipe_direction.normalized;
		float corrected_wind_speed = m_manager.Wind * m_properties.wind_effectiveness;
		// mid_x is the swipe's share of the horizontal travel (6 units at full sideways swipe).
		// end_x is the wind's share.
		float mid_x = 6f * direction_normalized.x;
		float end_x = WIND_POWER * corrected_wind_speed / 6f;
		if ( m_manager.m_vacuum_active ) {
			// The vacuum forces the landing point: end_x is chosen so that mid_x + end_x equals
			// m_forced_endpoint.
			end_x = m_manager.m_forced_endpoint - mid_x;
		}

		// record direction variables
		if ( direction_normalized.x < 0) {
			m_manager.m_rewind_state.launch_direction = "left";
		} else {
			m_manager.m_rewind_state.launch_direction = "right";
		}
		m_manager.m_rewind_state.mid_x = mid_x;
		m_manager.m_rewind_state.end_x = end_x;

		// powerup tweak: change the hoop that this shot is aiming for
		if ( m_manager.m_vacuum_active ) {
			m_basket = m_manager.m_baskets[0];
		} else {
			// The basket is chosen again with the corrected swipe, so it can differ from the
			// pre-aim choice above.
			chooseBasket(mid_x + end_x);
		}
		
		if (m_properties.weight == Weight.light) {
			MasterAudio.PlaySoundAndForget("swipe_normal_object");
		} else {
			MasterAudio.PlaySoundAndForget("swipe_heavy_object");
		}

		// -- now that we know the basics of the flight, we can visually throw the ball.
		activate(transform.position, mid_x, end_x, m_basket.gameObject, m_basket.center_to_top);

		// don't forget to change the state so we know we're waiting on this ball!
		m_manager.swipeComplete(theta);
	}

	// -- Shutdown the ball. This ball will now never be used again.
	public override void cleanupBall() {
		// Destructible balls get the destroy form of the shared cleanup. The flight state is reset
		// afterwards in both cases.
		if ( shouldDestroyOnImpact() ) {
			sharedCleanupBall(true);
		} else {
			sharedCleanupBall(false);
		}

		m_time = 0f;
		m_velocity = Vector3.zero;
		m_average_speed = 0f;
		m_released_from_flight = false;
	}

	public override void recordAsHit (BasketBehavior basket)
	{
		MasterAudio.PlaySoundAndForget("In");
		
		// A second hit after the shot is recorded (for example a grenade blast reaching another
		// basket) is recorded once as deferred, then ignored.
		if  ( m_shot_recorded) {
			if (!m_deferred_shot_recorded) {
				recordDeferredBasket(basket);
			}
			return;
		}
		m_in_basket = true;
		m_shot_recorded = true;
		m_deferred_shot_recorded = true;
		m_manager.recordHit (basket, this); 

		if ( m_is_burning ) {
			ceaseFireParticles();
		}

		if ( m_properties.destruction_animation != null) {

			m_destroyed_by_impact = true;
			makeDestructionAnimation();
			cleanupBall();
		} else {
			// The delay lets the ball be seen in the basket before it is cleaned up.
			Invoke ("cleanupBall", 0.25f);	
		}
	}

	// recordDeferredBasket handles grenade remote-detonates. Gotta give the particles time to run their course
	// before the ball actually vanishes. It also records the basket that was hit before the ball (like gold sinks and the basketballs)
	// was destroyed.
	private void recordDeferredBasket(BasketBehavior basket) {
		m_manager.recordDeferredHit(basket, m_properties.point_multiplier, this);

		if ( m_is_burning ) {
			ceaseFireParticles();
		}
		m_deferred_shot_recorded = true;
		// Gives particles 1 second to play before the pooled material is returned and the object
		// destroyed.
		Invoke("deferredCleanup", 1f);
	}

	void deferredCleanup() {
		m_manager.returnPhysicsMaterialToPool(gameObject);
		Destroy (gameObject);
	}

	public override void recordAsMiss() {
		// Any later miss is ignored once a hit or miss has been recorded, so each ball scores only
		// once.
		if ( m_shot_recorded) {
			return; // this should already be triggered after the ball gets shut down. No need to do it twice.
		}
		m_shot_recorded = true;
		m_manager.recordMiss (this);

		cleanupBall ();
	}

	void Start () {
		sharedStart();
		m_time = 0f;
		m_dead_on_target = false;
		m_objects_hit = new List<string>();
		m_velocity = Vector3.zero;
		m_average_speed = 0f;
		m_released_from_flight = false;

		m_fire_scale = 1f;
	}

	void Update () {
		float dt = Time.deltaTime;
		dt = Mathf.Clamp(dt, 0f, MAX_DT); // too aggressive of a time step will cause some basketballs to pass through
		// the collider.
		animate(dt);
		updateFireParticles();	
		// Unclamped deltaTime is used here, unlike in animate. The smoothing weights recent speed
		// at 0.4.
		instantaneous_velocity = (transform.position - last_pos) / Time.deltaTime;
		m_average_speed = m_average_speed * 0.6f + instantaneous_velocity.magnitude * 0.4f;
		last_pos = transform.position;
	}

	// -- Activates the ball. This sets up starting variables, then allows the ball to change its location over time using the animate() function.
	public void nativeActivate (float basket_z, Vector2 a_g_up, Vector2 a_g_down, Vector3 velocity, float starting_restitution) {
		m_basket_z = basket_z;
		m_g_up = a_g_up;
		m_g_down = a_g_down;
		
		m_time = 0f;
		m_velocity = velocity;
		m_average_speed = 0f;
		m_released_from_flight = false;
		
		// -- turn on the ball
		m_active = true;

		// Backdating the timestamp lets the first impact animation play at once.
		time_of_last_impact_animation = Time.time - m_properties.time_between_impacts;
		
		// -- Finally, launch the ball.
		if ( m_properties.ball_type == "airplane") {
			if ( velocity.x < 0) {
				m_animator.SetTrigger ("LaunchLeft");
			} else {
				m_animator.SetTrigger("LaunchRight");
			}
		} else {
			m_animator.SetTrigger ("Launch");	
		}
	}


	// -- Animates the toss. Also assigns a temporary x weight to flight, which will be converted into a constant rigidbody velocity when the ball gets released from the toss.
	void animate(float dt) {

		// BASE CONDITION
		if ( m_active) {

			m_time += dt;
			
			// Flight phases: rising until 0.75 s, falling until 1.47 s, then release. The collider
			// and physics switch on in the falling phase, except on dead-on shots, which keep
			// passing through until release.
			if ( m_time < 0.75f) { // - NOTE : MAGIC NUMBER ALERT
				// acceleration
				m_velocity += new Vector3(m_g_up.x, m_g_up.y, 0f) * dt;
			} else if (m_time < 1.47f) { // NOTE : MAGIC NUMBER ALERT
				// deceleration
				if ( !m_dead_on_target ) {
					m_collider.enabled = true;
					m_rigidbody.isKinematic = false;
				}

				m_velocity += new Vector3(m_g_down.x, m_g_down.y, 0f) * dt;
			} else {
				// over

				if ( m_dead_on_target) {
					m_collider.enabled = true;
				}

				// reset the rigidbody's velocity.
				endTossAnimation(m_g_up, m_g_down, m_velocity, m_basket_z);
			}
			// this is where we move the ball to its intended location.
			Vector3 new_pos = getLocation () + m_velocity * dt;
			setLocation(new_pos); // move the basketball via transform 
			// updating the restitution manually forces the collider's friction state to update (this can only be done via scripts and not the inspector window)
			float scale = setScale (new_pos.z); // scale the ball according to the distance from the basket (via the z position)
			setRestitution(scale);
		} else {
			// end condition
			if ( m_time <= FLIGHT_TIME && m_time > 0) {
				m_time += dt;
				Vector3 new_location = getLocation() + new Vector3 (0f, 0f, m_velocity.z * dt);
				setLocation(new_location);
				float scale = setScale(new_location.z);
				setRestitution (scale);
			} else if ( m_time > FLIGHT_TIME && m_released_from_flight) {
				Vector3 final_location = getLocation();
				// A settled ball is snapped to just behind the basket plane (basket_z + 0.5).
				if ( final_location.z != m_basket_z) {
					Vector3 corrected_location = new Vector3(final_location.x, final_location.y, m_basket_z + 0.5f );
					setLocation(corrected_location);
					setScale (corrected_location.z);
				}

				float magnitude = getVelocity().magnitude;
				m_average_speed = m_average_speed * 0.5f + magnitude * 0.5f;
			}
		}
	}

	// -- Scales the ball's apparent size (to make some shots fun) by referencing what the assigned hoop is and dividing to get the ratio.
	// -- ball_z - the resultant of the calculation of starting_z + velocity_z * dt, current position.
	public override float setScale (float ball_z) {
		// Apparent size shrinks with depth. With the basket at z 6, z 0 gives scale 1 and z 3
		// gives 1 - 3/9 = 0.667. The ball_z argument is not used; the transform's z is.
		float scale = 1f - transform.position.z / (m_basket.transform.position.z + 3f);
		transform.localScale = new Vector3(scale, scale, scale);
		m_fire_scale = scale; 
		
		return scale;
	}

	// -- called from water behavior, mimics after the toss, but properties are more dramatic.
	public override void enterWater () {
		ceaseFireParticles();
		// Heavy drag plus a cut to 20% velocity gives the slowed underwater motion. Exit clears
		// only linear drag.
		m_rigidbody.drag = 10f;
		m_rigidbody.angularDrag = 2f;
		endTossAnimation();
		m_rigidbody.velocity *= 0.2f;
		m_underwater = true;
	}

	public override void exitWater() {		
		m_rigidbody.drag = 0f;
	}

	private Vector3 getLocation() {
		return transform.position;
	}

	void setLocation(Vector3 pos) {
		transform.position = pos;
	}

	void setRestitution(float scale) {
		// Example: original 0.5 and scale 0.8 give 0.8^0.33 ≈ 0.93, then (0.465 + 0.5) / 2 ≈ 0.48.
		// Bouncy materials (0.9 and up) weight the original 2:1 so they keep most of their bounce.
		scale = Mathf.Pow(scale, 0.33f); // empirically, this seems to be a nicer curve than linear.
		if (scale > 1f) {
			scale = 1f;
		}
		if (m_original_restitution >= 0.9f) {
			m_current_restitution = (m_original_restitution * scale + 2f * m_original_restitution) / 3f;
		} else {
			m_current_restitution = (m_original_restitution * scale + m_original_restitution) / 2f;
		}
		setRestitution ();
	}

	private Vector2 getVelocity() {
		return instantaneous_velocity;
	}

	// -- Called by the toss function. This function determines which basket the ball will be tossed into, so that when the toss animation begins,
	// -- it will be tossed AT the basket.
	void chooseBasket(float end_x) {
		BasketBehavior[] baskets = m_manager.m_baskets;
		
		BasketBehavior chosen_basket = null;
		
		// The last basket within range wins, not the nearest. With no match the main basket (index
		// 0) is used.
		for ( int i = 0; i < baskets.Length; i++) {
			float target_x = baskets[i].transform.position.x;
			float delta_x = target_x - end_x;
			float basket_width = baskets[i].half_width;
			if (Mathf.Abs(delta_x) <= basket_width * FLIGHT_TIME) {
				// this works because we multiply by 1.5 seconds, the FLIGHT_TIME, instead  of the accurate 1 second travel time. So, if the hoop is anywhere within 1.5 half widths, it's close enough to count.
				chosen_basket = baskets[i];	
			}	
		}
		
		if ( chosen_basket == null) {
			chosen_basket = baskets[0];
		}
		// -- determined the chosen basket, so we're done here.
		m_basket = chosen_basket;
	}

	// Release the ball from the animator.
	public void endTossAnimation() {
		Vector2 initial_velocity = new Vector2 (m_velocity.x, m_velocity.y);
		endTossAnimation(m_g_up, m_g_down, initial_velocity, m_basket_z);
		updateRewindBallStartPos ();
	}
	// g_up and g_down are right up at the top here because otherwise we get into concurrency problems as Unity webgl
	// finishes calculating the end of the arc before this function has finished. This also lets us modify them once we've hit an impact surface.
	public void endTossAnimation(Vector2 g_up, Vector2 g_down, Vector2 velocity, float basket_z) {
		// m_active makes release a one-time step: a collision, entering water and the timer can
		// all call this, but only the first call applies velocity and starts the wait.
		if  ( m_active) {
			m_active = false;
			m_animator.SetTrigger ("Release");

			recordReleaseLocation();
			
			// -- Enable the rigidbody now; before this, it shouldn't have been affected by regular forces.
			m_rigidbody.isKinematic = false;	
			
			// -- Now that we should have bounced off an object, we need to rethink the ball's velocity. This is a pretty hacky area right here
			// -- (in reality, trajectory should be calculated once and not revisited.
			m_released_from_flight = true;
			m_rigidbody.velocity = velocity;
			StartCoroutine(waitForTheEnd());
		}	
	}

	IEnumerator waitForTheEnd() {
		float time_spent_waiting = 0f;

		while (true) {
			// -- 0.1f is somewhat arbitrary and taken from demo.
			yield return new WaitForSeconds (0.1f);
			time_spent_waiting += 0.1f;

			// Above the main basket's height the rest speed threshold is a fifth as large, so a
			// ball on a rim or ledge must nearly stop before it counts.
			float resolved_threshold_speed = m_properties.threshold_speed;
			float main_basket_y = m_manager.m_baskets[0].transform.position.y;
			if ( transform.position.y > main_basket_y) {
				resolved_threshold_speed /= 5f;
			}

			if ( m_average_speed < resolved_threshold_speed) {
				break;
			}

			setScale (transform.position.z);

			if ( m_properties.bouncing_impossible && hasHitObjectNamed ("Floor")) {
				break;
			}

			// -- Added for the torture chamber; super pin-ball-esque environments can never quite manage to rest.
			if ( time_spent_waiting > m_properties.final_timeout) {
				break;
			}
			
		}
		
		// -- Each ball is now finished animating; trigger recording of its results and destroy it.
		Vector3 final_location = getLocation ();
		if (final_location.z != m_basket_z) {
			Vector3 corrected_location = new Vector3 (final_location.x, final_location.y, m_basket_z + 0.5f);
			setLocation (corrected_location);
			setScale (corrected_location.z);
		}
		updateRewindBallStartPos (); // for on the end of the shot

		// Calling this after a hit does nothing, because the shot is already recorded.
		recordAsMiss ();
	}

	// activate is now a simplified condition for just the variables we really need.
	public void activate(Vector3 start_pos, float mid_x, float end_x, GameObject basket_actor, float height_offset) {
		float flight_time = 0.75f;
		transform.position = start_pos;
		m_active = true;

		Vector3 goal_position = basket_actor.transform.position + new Vector3(0, 0, -0.5f);

		float goal_top = goal_position.y + height_offset + 3f;
		
		// True when swipe and wind push the same way. The x accelerations are then left at zero
		// and x speed comes from the combined travel spread over FLIGHT_TIME.
		bool reversed_direction = (mid_x * end_x) > 0;
		
		// The following two equations relate the initial midpoint and apogee levels of the toss (from first animation)
		// to the acceleration in each direction, from the fundamental equation %=>x_1 = x_0 + v_0*dt + 0.5 * a * dt^2'
		float apogee_height = 6.1f * (goal_top - start_pos.y) / (3*Mathf.Pow(flight_time, 2) );
		
		m_g_up = new Vector2(0, -apogee_height);
		if ( !reversed_direction) {
			float left_weighting = 6.1f * mid_x / (3 * Mathf.Pow (flight_time, 2));
			m_g_up = new Vector3(-left_weighting, m_g_up.y, 0);
		}
		
		
		
		// Constant fall term: 18.3 / 1.6875 ≈ 10.84.
		float arrive_height = 18.3f / (3*Mathf.Pow(flight_time, 2) ); // This is incorrectly named, but its actually what we use to derive acceleration back down.
		m_g_down = new Vector2(0, -arrive_height);
		if ( !reversed_direction) {
			float left_weighting = 6.1f * end_x / (3 * Mathf.Pow (flight_time, 2));
			m_g_down = new Vector3(left_weighting, -arrive_height, 0);
		}
		
		// The following three equations relate the desired travel distance (x_delta) and the time of flight (total time over x) to the rate of
		// the ball's movement in each direction.
		float total_x;
		if ( !reversed_direction) {
			total_x = -m_g_up.x * flight_time; // NOTE : since I have a copy of the "raw" up and down accelerations, I multiply this by flight time
		} else {
			total_x = (mid_x + end_x) / FLIGHT_TIME;
		}
		float total_y = -m_g_up.y * flight_time;
		// z speed carries the ball to one unit past the basket over FLIGHT_TIME.
		float total_z = ((basket_actor.transform.position.z+1) - start_pos.z) / FLIGHT_TIME;
		Vector3 velocity = new Vector3(total_x, total_y, total_z);
		
		BasketBehavior[] baskets = m_manager.m_baskets;
		
		m_dead_on_target = false;
		float refPos = mid_x + end_x;
		float main_delta = baskets[0].transform.position.x - refPos;
		// Landing within two half-widths of the main basket counts as dead on target. Those shots
		// keep the collider off until the toss ends.
		if ( Mathf.Abs(main_delta) < baskets[0].half_width * 2) {
			m_dead_on_target = true;
		}

		nativeActivate (basket_actor.transform.position.z + 0.5f, m_g_up, m_g_down, velocity, m_properties.restitution);
	}

	void updateFireParticles() {

		// Fire is pushed sideways by the wind and always rises at FIRE_RISE_VELOCITY. Every live
		// particle is pulled toward that vector each frame.
		Vector3 wind_direction = new Vector3(m_manager.Wind, FIRE_RISE_VELOCITY, 0f);
		
		if ( m_is_burning ) {
			// This sort of particle manipulation has to happen in WebGL to keep the fire coherent.
			for ( int i = 0; i < m_fire_particles.Length; i++) {
				m_fire_particles[i].startSize = m_fire_scale;
				m_fire_particles[i].startSpeed = m_fire_speeds[i] * m_fire_scale;
				ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_fire_particles[i].particleCount];
				int count = m_fire_particles[i].GetParticles(particles);
				for (int j = 0; j < count; j++) {
					particles[j].velocity = Vector3.Lerp(particles[j].velocity, wind_direction * m_fire_scale, 2f * Time.deltaTime);
				}
				m_fire_particles[i].SetParticles(particles, count);
			}
		}
	}

	void ceaseFireParticles() {
		for ( int i = 0; i < m_fire_particles.Length; i++) {
			ParticleSystem.EmissionModule emission = m_fire_particles[i].emission;
			emission.enabled = false; // turn off the fire emission.
		}
	}

	private bool hasHitObjectNamed(string object_name) {
		return m_objects_hit.Contains(object_name);
	}

	void OnCollisionEnter2D(Collision2D coll) {
		if ( m_rewind_ball ) {
			return; // shortcut out to avoid weird physics behaviors
		}
		
		if ( m_current_restitution > 0f) {
			m_current_restitution *= 0.8f; // NOTE : MAGIC NUMBER ALERT - multiplier
			setRestitution ();
		}

		if ( !m_released_from_flight) {
			endTossAnimation(); // takes care of all problems needed to be solved when a ball hits anything,
		}

		string object_name = coll.gameObject.name;
		// Only consecutive repeats are skipped, so a hit list such as Floor, Wall, Floor is kept
		// as it is.
		if ( m_objects_hit.Count == 0) {
			m_objects_hit.Add (object_name);
		} else if ( m_objects_hit[m_objects_hit.Count - 1] != object_name) {
			m_objects_hit.Add (object_name);
		}

		// Destructible balls blow up on their first contact. m_destroyed_by_impact stops repeat
		// explosions on later contacts.
		if ( shouldDestroyOnImpact ()) {
			if ( !m_destroyed_by_impact) {
				// this is a memory leak prevention feature
				explosiveDestruction();
			}
		} else if ( m_properties.flammable && !m_properties.burning) {
			// paper airplanes can be lit by other balls, but they aren't fun to light.
			BallBehavior ball = coll.gameObject.GetComponent<BallBehavior>();
			if ( null != ball && ball.m_properties.burning) {
				
				m_is_burning = true;
				lightMyFire();
				setScale (transform.position.z); // scale won't take into account that we're already burning.
				updateFireParticles();
			}
		}

		if ( !m_shot_recorded && m_properties.impact_animation) {
			makeImpactAnimation(); // won't make an animation if there's no property for one, or on every impact.
		}
		
	}

	void applyExplosiveImpulse(float impulse) {
		// Pushes every rigidbody within the radius straight away from the ball with the same
		// impulse, whatever its distance. The ball itself gives a zero-length direction.
		Collider2D[] colliders = Physics2D.OverlapCircleAll((Vector2)transform.position, GRENADE_EXPLOSION_RADIUS);
		foreach (Collider2D coll in colliders) {
			Rigidbody2D rigidbody = coll.GetComponent<Rigidbody2D>();
			if ( null != rigidbody) {
				Vector3 direction = rigidbody.transform.position - transform.position;
				Vector2 impulse_vector = (new Vector2(direction.x, direction.y)).normalized;
				rigidbody.AddForce(impulse_vector * impulse, ForceMode2D.Impulse);
			}
		}
	}

	public void explosiveDestruction() {
		m_destroyed_by_impact = true;
		recordAsMiss ();
		makeDestructionAnimation ();
	}

	void makeDestructionAnimation() {
		GameObject animation = (GameObject)Instantiate(m_properties.destruction_animation, transform.position, Quaternion.identity);
		float scale = (1f - m_basket.transform.position.z / (m_basket.transform.position.z + 3f)) * m_properties.destruction_scale;
		Vector3 scale_vector = new Vector3(scale, scale, scale);
		animation.transform.localScale = scale_vector;
		if ( m_properties.destruction_impulse > 0) {
			applyExplosiveImpulse(m_properties.destruction_impulse);
		}
	}

	float time_of_last_impact_animation;
	void makeImpactAnimation() {
		if ( Time.time > (time_of_last_impact_animation + m_properties.time_between_impacts)) {
			time_of_last_impact_animation = Time.time;
			GameObject animation = (GameObject)Instantiate(m_properties.impact_animation, m_collision_animation_spawnpoint.position, Quaternion.identity);
			float scale = (1f - m_basket.transform.position.z / (m_basket.transform.position.z + 3f)) * m_properties.destruction_scale;
			Vector3 scale_vector = new Vector3(scale, scale, scale);
			animation.transform.localScale = scale_vector;
			if ( m_properties.destruction_impulse > 0) {
				applyExplosiveImpulse(m_properties.destruction_impulse);
			}
		}
	}

	bool shouldDestroyOnImpact() {
		// Any impulse makes the ball destructible. A destruction animation alone does not count
		// underwater.
		if ( m_properties.destruction_impulse != 0) {
			return true;
		}
		if ( null != m_properties.destruction_animation && !m_underwater) {
			return true;
		}
		return false;
	}

}
