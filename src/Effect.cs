using UnityEngine;

/// <summary>
/// Pooled visual effect: Play() reuses the object and endEffect() parks it off-screen at x = -100
/// and disables the script, so every per-play field must be reset in Play().
/// </summary>
public class Effect : MonoBehaviour
{
	//animation
	public float lifeSpan;
	public float softEndTime;			//to allow effect to finish out, while instantly canceling target-able
	float currentLife;					//detects when particles should stop
	public Transform pseudoParent;		//a fake parent we borrow the position from. Most effects will actually have a real parent, stored here if we need it.
	Actor parentActor;					//self explanatory enough
	public bool matchParentFacing;		//reverses local scale x if parent scale doesnt match
	public Animator[] myAnimation;		//our base play animation
	public alphaAnimation[] alpha;		//the animator may control our alpha value, but we run this parallel since its not a negative scale value to play with
	public Transform myTransform;		//self-explanatory
	public RandomZ[] randomZ;			//for sprite animations with multiple pre-randomized frames.
	public ParticleSystem[] myParticles;//for anything not animated by animator, but driven by unity's particle system
	public SpriteGroup spriteGroup;		//sort of like an ultra-light sprite skeleton, full of bones and renderers and transforms. 
	Vector3 defaultScale;	//self-esplanatory

	//projectile
	public bool isProjectile;		//used to disable during cutscenes. Only traveling effects use this.
	public float particleLifeSpan = -1;	//if set, we kill the particle system this long before the effect can be reused.
	public Transform projectileRotate;	//basically, this is the arrow side of the sprite. projectile follows parent, this spins to always face target
	public Actor myOwner;				//the one who triggered this effect. may need this when calling back pulses or contacts
	public Actor projectileTarget;		//only one per projectile
	public int actionOnContact;			//skill number to trigger on myOwner when hit
	public Vector3 projectileVector;	//the unit vector towards target that we use for our velocity
	public float projectileSpeed;		//the distance traveled every frame is Time.deltaTime times this
	public int actionAlongPath = -1;	//triggered when NotTarget enemies are hit along the projectiles path
	public float projectileRadius = 1;	//how close projectile needs to get to the target to trigger its effect
	public float pathRadius = 1;			//how close projectile needs to get to non target enemies, between its current and next position.
	public Camera theCamera;			//for viewport comparisons between ally arrows and screen bounds, but for enemy arrows too

	//contact and ability logic
	public Vector3 ID;					//always copied from the damage object you hand this effect, so you can use it to check when to end certain AoEs
	public int linkedToAura = -1;		//when active, we end this effect if myOwner.auras[linkedToAura] == 0
	public bool cancelIfIdle;			//true for charged attacks, which can be cancelled by another attack while warming up.
	public bool chargeEffect;
	public bool isPulsing;				//for DoT and HoT effects, generally
	public bool firstPulseImmediate;	//should it pulse immidiately when played (when DoT is applied to a target) or wait its first period.
	public Vector2 pulseCount;
	public Vector2 pulseDelay;
	public bool deathAction;		//spawn projectile upon death
	public bool killParticlesOnParentDeath;
	public bool considerParentSize;
	public Effect expirationEffect;
	public SoundMachine expirationSound;

	//stampede
	public float stampedeSpeed;

	//make sure a projectile doesnt activate onTriggerEnter more than once
	bool projectileSpent;
	public Actor[] victims;	//for tracking who has had projectile path action on them

	void Awake()
	{
		myTransform = transform;
		defaultScale = myTransform.localScale;

		//let expiration effects put themselves on the holodeck
		if(expirationEffect != null)
			expirationEffect.free();
	}

	void Start()
	{
		// Ends the effect on first enable so a pooled instance sits hidden and idle until Play()
		// is called.
		endEffect();
	}

	void Update()
	{       
		// Once the owner's chargeAction drops to -1, particles stop and the remaining life is cut
		// to 0.5 seconds; the currentLife > 0.5 guard keeps this from re-firing every frame.
		if(chargeEffect && myOwner!=null && myOwner.chargeAction == -1 && currentLife>0.5f)			//stop particles and do short life sequence when charging stops
		{
			if(myParticles != null)
			{
				for(int i=0; i<myParticles.Length; i++)
					myParticles[i].Stop();
			}

			currentLife = 0.5f;
		}

		if(killParticlesOnParentDeath && parentActor != null && parentActor.health <= 0 && myParticles != null)
		{
			for(int i=0; i<myParticles.Length; i++)
				myParticles[i].Stop();
		}

		// Stacks on the linked aura at or below zero end the effect, but only after its first 0.5
		// seconds of life, unless the aura is 48 and the parent is immune to CC.
		if(linkedToAura != -1 && parentActor != null && parentActor.auras[linkedToAura].stacks <= 0)	//for ghost and shadow effects, we wait 0.5 seconds for death anims to stop playing through
		{
			if(currentLife < lifeSpan-0.5f || (linkedToAura == 48 && parentActor.immuneToCC))
				endEffect ();
		}

		if(cancelIfIdle && myOwner!=null && myOwner.myState==ActorState.idle)
		{
			endEffect();
		}

		// The pulse fires once, because endEffect() disables this script in the same frame.
		if(deathAction && parentActor != null && parentActor.health <= 0)
		{
			myOwner.pulseAction(this, myTransform.position);
			endEffect();
		}

		//self-esplanatory
		for(int i=0; i<alpha.Length; i++)
		{
			// The effector's x scale is used as alpha, so an animator can drive transparency
			// through a scale curve; x should stay within 0 to 1.
			if(alpha[i].spriteRend != null)
				alpha[i].spriteRend.color = new Color(alpha[i].spriteRend.color.r,
						                              alpha[i].spriteRend.color.g,
						                              alpha[i].spriteRend.color.b,
						                              alpha[i].effector.localScale.x);
			else if(alpha[i].rend != null)
				alpha[i].rend.material.color = new Color(alpha[i].rend.material.color.r,
						                                 alpha[i].rend.material.color.g,
						                                 alpha[i].rend.material.color.b,
						                                 alpha[i].effector.localScale.x);
		}
		
		if(pseudoParent != null)
		{
			myTransform.position = pseudoParent.position;

			if(matchParentFacing)
			{
				// Flips x scale only when its sign differs from the pseudo-parent's, so repeated
				// frames never flip back and forth.
				if(pseudoParent.localScale.x >= 0 && myTransform.localScale.x < 0 ||
				   pseudoParent.localScale.x < 0 && myTransform.localScale.x >= 0)
					myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
			}
		}

		// Stampede moves along x only, in the direction of the current x scale sign, at
		// stampedeSpeed units per second.
		if(stampedeSpeed > 0)
		{
			if(myTransform.localScale.x > 0)
				myTransform.position += new Vector3(stampedeSpeed*Time.deltaTime, 0, 0);
			else
				myTransform.position += new Vector3(-stampedeSpeed*Time.deltaTime, 0, 0);
		}

		//projectile
		if(isProjectile && !projectileSpent)
		{
			// The screen position is taken before moving so the rotation follows the on-screen
			// step direction rather than the world vector.
			Vector3 screenBefore = theCamera.WorldToScreenPoint(myTransform.position);
			Vector2 vecA = new Vector2(screenBefore.x, screenBefore.y);

			myTransform.position += projectileVector * projectileSpeed * Time.deltaTime;

			if(projectileRotate != null)
			{
				Vector3 screenAfter = theCamera.WorldToScreenPoint(myTransform.position);
				Vector2 vecB = new Vector2(screenAfter.x, screenAfter.y);

				//used the same mobile joystick visual cue math here.
				float angZ = Vector2.Angle(Vector2.down, vecB-vecA);

				// Vector2.Angle returns 0 to 180 only, so the sign comes from the horizontal
				// direction; for example a step straight right gives 90, and straight left gives
				// -90.
				if(projectileVector.x < 0)
					angZ *= -1;	

				projectileRotate.localEulerAngles = 
					new Vector3(projectileRotate.localEulerAngles.x, projectileRotate.localEulerAngles.y, angZ);
			}

			if(myOwner != null && projectileTarget != null && Vector3.Distance(myTransform.position, projectileTarget.myTransform.position) <= projectileRadius)
			{
				// Set before the callback so the hit is delivered only once even if the target
				// stays within projectileRadius.
				projectileSpent = true;
				myOwner.projectileAction(this);
			}

			//this probably needs optimization, especially when owner is minion and the enemy roster is numbered
			if(actionAlongPath != -1 && myOwner != null)
			{
				for(int i=0; i<myOwner.motherBrain.actorList.Length; i++)
				{
					if(myOwner.motherBrain.actorList[i] != null &&
					   myOwner.motherBrain.actorList[i] != projectileTarget &&
					   !myOwner.isAlly(myOwner.motherBrain.actorList[i]) &&
					   myOwner.motherBrain.actorList[i].inUse &&
					   myOwner.motherBrain.actorList[i].health > 0 && 
					   Vector3.Distance(myTransform.position, myOwner.motherBrain.actorList[i].myTransform.position) <= pathRadius)
					{
						// notYetHit is true when the actor is not yet in victims, and only then
						// does the path action fire.
						bool notYetHit = true;

						for(int j=0; j<victims.Length; j++)
						{
							if(victims[j] == myOwner.motherBrain.actorList[i])
								notYetHit = false;
						}

						if(notYetHit)
						{
							myOwner.projectilePathAction(this, myOwner.motherBrain.actorList[i]);

							// Records the actor in the first empty slot; when victims is full,
							// later actors are hit again on every frame they stay in range.
							for(int j=0; j<victims.Length; j++)
							{
								if(victims[j] == null)
								{
									victims[j] = myOwner.motherBrain.actorList[i];
									// Forces the loop to exit after the first empty slot is
									// filled.
									j=9999;
								}
							}
						}
					}
				}
			}
		}
		
		//pulsing effects
		if(isPulsing && myOwner != null && myOwner.controllable &&
		   pulseCount.x > 0)
		{
			// pulseDelay.x is the countdown and pulseDelay.y the period; pulseCount.x counts
			// pulses remaining and pulseCount.y holds the total that Play() restores.
			float countdown = pulseDelay.x;

			countdown -= Time.deltaTime;

			if(countdown <= 0)
			{
				pulseDelay = new Vector2(pulseDelay.y, pulseDelay.y);
				pulseCount = new Vector2(pulseCount.x-1, pulseCount.y);
			
				myOwner.pulseAction(this, myTransform.position);
			}
			else
				pulseDelay = new Vector2(countdown, pulseDelay.y);
		}
		
		//animation lifespan
		if(lifeSpan != -1)
		{
			currentLife -= Time.deltaTime;

			//allow current particles to be seen, while not giving invulnerability frames for abilities with higher lifespans than particles.
			if(particleLifeSpan != -1 && currentLife <= lifeSpan - particleLifeSpan && myParticles != null)
			{
				for(int i=0; i<myParticles.Length; i++)
					myParticles[i].Stop();
			}

			if(currentLife <= 0 && this.enabled)
				endEffect();

		}
	}

	/// <summary>
	/// Aims projectileRotate from start to end in viewport space and scales its y by viewport
	/// distance times stretchScale, with a minimum of 0.6; for example a distance of 0.2 at scale 2
	/// gives 0.4, which is raised to 0.6.
	/// </summary>
	public void stretchBetweenPoints(Vector3 startPos, Vector3 endPos, float stretchScale)
	{
		startPos = theCamera.WorldToViewportPoint(startPos);
		Vector2 vecA = new Vector2(startPos.x, startPos.y);
		
		endPos = theCamera.WorldToViewportPoint(endPos);
		Vector2 vecB = new Vector2(endPos.x, endPos.y);
		
		//used the same mobile joystick visual cue math here.
		float angZ = Vector2.Angle(Vector2.down, vecB-vecA);
		
		if((endPos - startPos).x < 0)
			angZ *= -1;	
		
		projectileRotate.localEulerAngles = 
			new Vector3(projectileRotate.localEulerAngles.x, projectileRotate.localEulerAngles.y, angZ);

		float stretch = Vector2.Distance(vecA, vecB);	// can be measured in camera space because active stretchers are always on the UI layer.
		
		stretch *= stretchScale;
		
		if(stretch < 0.6f)
			stretch = 0.6f;
		
		projectileRotate.localScale = 
			new Vector3(projectileRotate.localScale.x, stretch, projectileRotate.localScale.z);   
	}

	public void Play(Vector3 triggerLocation, Transform newParent = null, float facing = 1f)
	{	
		//make sure there's no left-over data from effects that logged a hit, but lacked OnTriggerExit.
		if(victims != null)
		{
			for(int i=0; i<victims.Length; i++)
				victims[i] = null;
		}

		//effects are sometimes disabled using their main script rather than deactivating the effect object.
		this.enabled = true;
		
		if(spriteGroup != null)
			spriteGroup.setStatus(true, string.Empty);
		
		//reset in case something has been playing it backwards
		myTransform.localScale = defaultScale;
		
		//main effects
		if(isPulsing)
		{
			// Restores the full pulse count; with firstPulseImmediate the countdown starts at
			// zero, so the first pulse fires on the first Update.
			pulseCount = new Vector2(pulseCount.y, pulseCount.y);
		
			if(!firstPulseImmediate)
				pulseDelay = new Vector2(pulseDelay.y, pulseDelay.y);
			else
				pulseDelay = new Vector2(0, pulseDelay.y);
		}
		
		myTransform.position = triggerLocation;
	
		//facing check
		if((facing >= 0 && myTransform.localScale.x < 0) || (facing < 0 && myTransform.localScale.x >=0))
			myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
		
		//optional parent linkage
		parentActor = null;
		if(newParent != null)
		{
			pseudoParent = newParent;
			parentActor = newParent.GetComponent<Actor>();

			//resizing may be superflulous at this point.
			if(considerParentSize)
				myTransform.localScale *= parentActor.parentedEffectSize;
		}
		else
			pseudoParent = null;
		
		//restart animators from the beginning
		for(int i=0; i<myAnimation.Length; i++)
		{
			myAnimation[i].enabled = true;
			myAnimation[i].Play("start", 0, 0f);
		}
		
		if(myParticles != null)
		{
			for(int i=0; i<myParticles.Length; i++)
			{
				myParticles[i].Stop();
				// Clear removes particles left from the previous play so that a reused effect
				// starts clean.
				myParticles[i].Clear();	//can generally plug 'play' back into here unless we're doing some very complex sequences
				myParticles[i].Play();
			}
		}
		
		//randomizing the angle by one pick does not require a full animator
		if(randomZ != null)
		{
			for(int i=0; i<randomZ.Length; i++)
				randomZ[i].tran.localEulerAngles = new Vector3(randomZ[i].tran.localEulerAngles.x,
			                                               randomZ[i].tran.localEulerAngles.y,
			                                               Random.Range(randomZ[i].range.x, randomZ[i].range.y));
		}
		
		//reset animation time
		currentLife = lifeSpan;
		
		//make sure alpha is always as the animator prescribes at start position (in some instances it wont until the end of the first frame, which might be up to 0.032ms later.
		for(int i=0; i<alpha.Length; i++)
		{
			if(alpha[i].spriteRend != null)
				alpha[i].spriteRend.color = new Color(alpha[i].spriteRend.color.r,
						                              alpha[i].spriteRend.color.g,
						                              alpha[i].spriteRend.color.b,
						                              alpha[i].startingAlpha);
			else if(alpha[i].rend != null)
				alpha[i].rend.material.color = new Color(alpha[i].rend.material.color.r,
						                                 alpha[i].rend.material.color.g,
						                                 alpha[i].rend.material.color.b,
						                                 alpha[i].startingAlpha);
		}
		
		//if this is a projectile, set-up the velocity angle
		projectileSpent = false;

        if(isProjectile && projectileRotate != null)
        {
			Vector3 screenNow = theCamera.WorldToScreenPoint(myTransform.position);
			Vector2 vecA = new Vector2(screenNow.x, screenNow.y);
			
			// Takes one frame's step ahead so the arrow is aimed before the first Update moves it.
			Vector3 nextPosition = myTransform.position + projectileVector * projectileSpeed * Time.deltaTime;
			Vector3 screenNext = theCamera.WorldToScreenPoint(nextPosition);
			Vector2 vecB = new Vector2(screenNext.x, screenNext.y);
			
			float angZ = Vector2.Angle(Vector2.down, vecB-vecA);

			if(projectileVector.x < 0)
				angZ *= -1;	
			
			projectileRotate.localEulerAngles = 
				new Vector3(projectileRotate.localEulerAngles.x, projectileRotate.localEulerAngles.y, angZ);
        }
	}

	//by convention, anything soft ending has no going back. We could make them return by hiding them.
	public void softEndEffect()
	 {
		projectileSpent = true;
		currentLife = softEndTime;

		if(spriteGroup != null)
			spriteGroup.setStatus(false, string.Empty);		//(bool activate, string whichClip)

		if(myParticles != null)
		{
			for(int i=0; i<myParticles.Length; i++)
				myParticles[i].Stop();
		}
	}

	public void free()
	{
		myTransform = transform;
		myTransform.parent = null;
	}

	public void endEffect()
	{
		//expiration effect
		if(expirationSound != null)
			expirationSound.Play(0);

		// The expiration effect is unparented in Awake, so moving this effect off-screen below
		// does not take it along; it copies this scale, including any flip.
		if(expirationEffect != null)
		{
			expirationEffect.Play(myTransform.position, null, 1.0f);
			expirationEffect.myTransform.localScale = myTransform.localScale;		//NPCs may have played a non-baseline scale in some contexts
		}

		projectileSpent = true;
		currentLife = 0;
		// Moved off-screen after the expiration effect has been placed at the old position.
		myTransform.position = new Vector3(-100f, 0, 0);	//in case expirations can invoke themselves.
		
		if(myAnimation != null)
		{
			for(int i=0; i<myAnimation.Length; i++)
				myAnimation[i].enabled = false;
		}
		
		if(myParticles != null)
		{
			for(int i=0; i<myParticles.Length; i++)
			{
				myParticles[i].Stop();
				myParticles[i].Clear();			//this removes all in-game particles, as opposed to just ceasing to emit new ones.
			}
		}
		
		this.enabled = false;			//optimization via conditional state
	}

	//this way you can pass array-specific public values to them from the editor.
	[System.Serializable]
	public class alphaAnimation
	{
		public Renderer rend;
		public SpriteRenderer spriteRend;
		public Transform effector;
		public float startingAlpha = 1.0f;
	}

	[System.Serializable]
	public class RandomZ
	{
		public Transform tran;
		public Vector2 range;	
	}
}
