using UnityEngine;

public class Healthbar : MonoBehaviour
{
	public Transform myTransform;				//barebones
	
	//mainBar default end position at 1.0, full health. SetScale is based on health/stats.maxHealth
	//hideBarDelay set whenever a player clicks on you. If he doesn't click for 2 seconds, hide yourself.
	//underBar drops at a speed of 1.0 seconds every 2 seconds of no damage.
	private bool showing;
	
	//bar swapping (blue friends, red enemies, yellow titans)
	//may also be used as an energy bar for abilities when active.
	public Sprite redBar;	
	public Sprite blueBar;
	public Sprite yellowBar;
	
	public SpriteRenderer mainBar;
	public SpriteRenderer frame;		//damage, heal, stunned.
	public SpriteRenderer underBar;
	
	public Transform mainBarTran;
	public Transform underBarTran;
	
	public Animator myAnimator;
	private float underBarDelay = 0.4f;
	public float hideBarDelay = 2.0f;
	public Actor myActor;	
	
	/// <summary>
	/// Called each frame by the owner rather than by Unity's Update; myActor must be set.
	/// </summary>
	public void remoteUpdate()
	{
		myTransform.position = myActor.myTransform.position + new Vector3(0, myActor.healthBarHeight, 0);	//bar offsets may differ by size.
		// The trailing under bar waits 0.4 seconds after damage, then shrinks at 1.0 scale unit
		// per second and stops at the main bar's width.
		if(underBarDelay <= 0)
		{
			if(mainBarTran.localScale.x < underBarTran.localScale.x)
			{
				float underWidth = underBarTran.localScale.x;
				underWidth -= Time.deltaTime*1.0f;
                underBarTran.localScale = new Vector3(underWidth, 1,1);
				
				if(underBarTran.localScale.x < mainBarTran.localScale.x)
					underBarTran.localScale = mainBarTran.localScale;
			}
		}
		
		underBarDelay -= Time.deltaTime;
		
		// The bar stays visible while its actor is the selected hero.
		if(hideBarDelay > 0 && myActor.motherBrain.selectedHero != myActor)
		{
			hideBarDelay -= Time.deltaTime;
			
			if(hideBarDelay <= 0)
				hide ();
		}

		float red = mainBar.color.r;
		float green = mainBar.color.g;
		float blue = mainBar.color.b;
		// Each colour channel eases back to 0.125 at fadeRate per second, for example red 0.25 after
		// damage returns in about 0.1 seconds; the clamp keeps it from overshooting.
		float fadeRate = 1.2f;
		
        if(red > 0.125f)
		{
			red -= Time.deltaTime*fadeRate;
			
			if(red < 0.125f)
				red = 0.125f;
		}
        
        if(red < 0.125f)
		{
			red += Time.deltaTime*fadeRate;
			
			if(red > 0.125f)
				red = 0.125f;
		}
        
        if(green > 0.125f)
		{
			green -= Time.deltaTime*fadeRate;
			
			if(green < 0.125f)
				green = 0.125f;
		}
        
        if(green < 0.125f)
		{
			green += Time.deltaTime*fadeRate;
			
			if(green > 0.125f)
				green = 0.125f;
		}
        
        if(blue > 0.125f)
		{
			blue -= Time.deltaTime*fadeRate;
			
			if(blue < 0.125f)
				blue = 0.125f;
		}
        
        if(blue < 0.125f)
		{
			blue += Time.deltaTime*fadeRate;
			
			if(blue > 0.125f)
				blue = 0.125f;
		}
		
		Color fadedColor = new Color(red, green, blue);

		// Assigns only on change to avoid writing the renderer every frame.
		if(mainBar.color != fadedColor)
			mainBar.color = fadedColor;
		
		red = frame.color.r;
		green = frame.color.g;
		blue = frame.color.b;
		fadeRate = 1.5f;
		
		if(red > 0.125f)
		{
			red -= Time.deltaTime*fadeRate;
			
			if(red < 0.125f)
				red = 0.125f;
		}
		
		if(red < 0.125f)
		{
			red += Time.deltaTime*fadeRate;
			
			if(red > 0.125f)
				red = 0.125f;
		}
		
		if(green > 0.125f)
		{
			green -= Time.deltaTime*fadeRate;
			
			if(green < 0.125f)
				green = 0.125f;
		}
		
		if(green < 0.125f)
		{
			green += Time.deltaTime*fadeRate;
			
			if(green > 0.125f)
				green = 0.125f;
		}
		
		if(blue > 0.125f)
		{
			blue -= Time.deltaTime*fadeRate;
			
			if(blue < 0.125f)
				blue = 0.125f;
		}
		
		if(blue < 0.125f)
		{
			blue += Time.deltaTime*fadeRate;
			
			if(blue > 0.125f)
				blue = 0.125f;
		}

		fadedColor = new Color(red, green, blue);

		if(frame.color != fadedColor)
			frame.color = fadedColor;
	}
	
	public void show()
	{
		if(!showing)
		{
			showing = true;
			myAnimator.Play("show", 0, 0f);
		}
			
		//kick in a delayed hide, but only if alive. Because targetting executions is wretched.
		if(myActor.health > 0)
		{
			// Stays visible for 2.1 seconds after the last show() unless selected.
			hideBarDelay = 2.1f;
		}
		else			//kill the bar straight away if dead
		{
			hideBarDelay = 0;
			hide ();
		}
	}
	
	//reset the bar to refresh the bar when something resurrects a corpse.
	public void reset()
	{
        mainBarTran.localScale = new Vector3(1,1,1);
		underBarTran.localScale = new Vector3(1,1,1);
	}
	
	private void hide()
	{
		if(showing)
		{
			showing = false;
			myAnimator.Play("hide", 0, 0f);
		}
	}
	
	public void simpleUpdate()
	{		
		//sets players health bars on profile select
		if(myActor.health > 0)
		{
			// Health is divided by maxHealth; a maxHealth of zero would give an invalid scale.
			mainBarTran.localScale = new Vector3(myActor.health/myActor.stats.maxHealth, 1,1);
		}
		else
		{
			mainBarTran.localScale = new Vector3(0, 1,1);
		}
		
		show ();
	}
	
	public void takeDamage(bool critRoll)
	{
		if(myActor.health > 0)
		{
			mainBarTran.localScale = new Vector3(myActor.health/myActor.stats.maxHealth, 1,1);
		}
		else
		{
			mainBarTran.localScale = new Vector3(0, 1,1);
		}
		
		underBarDelay = 0.4f;
		
		mainBar.color = new Color(0.25390625f, 0.087890625f, 0.125f);				//standard 'taking damage' red
		show ();
		
		//crit tint and shake
		if(critRoll == true)
		{
			frame.color = new Color(1.0f, 0.76953125f, 0.125f);
			myAnimator.Play("shake", 0, 0f);
		}
	}
	
	public void heal(bool critRoll)
	{
		if(myActor.health > 0)
		{
			mainBarTran.localScale = new Vector3(myActor.health/myActor.stats.maxHealth, 1,1);
		}
		else
		{
			mainBarTran.localScale = new Vector3(0, 	1,1);
		}
		
		//keeps healing from drifting behind 
		if(mainBarTran.localScale.x > underBarTran.localScale.x)
			underBarTran.localScale = mainBarTran.localScale;
		
		mainBar.color = new Color(0.25f, 0.46875f, 0.25f);				//standard 'taking healing' green
		show ();
		
		//crit tint and shake
		if(critRoll == true)
		{
			frame.color = new Color(0.125f, 0.8203125f, 0.125f);
			myAnimator.Play("shake", 0, 0f);
		}
	}
	
	public void deflect()
	{
		show ();
		frame.color = new Color(0.78125f, 0.78125f, 0.78125f);
	}
	
	/// <summary>
	/// Heroes keep the sprite set on the renderer; hero minions get blue and all other actors
	/// yellow.
	/// </summary>
	public void setColor()			               		//swaps the main bar sprite for minions and non-heroes
	{
		if(myActor.isHeroMinion)
			mainBar.sprite = blueBar;
		else if(!myActor.isHero && !myActor.isHeroMinion)
			mainBar.sprite = yellowBar;
	}
}
