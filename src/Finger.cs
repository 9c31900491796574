/*
 * Moves a pointer through a looping click, drag and release cycle between two transforms plus
 * offsets. activate stores the targets and restarts at state 0; Update then advances the states
 * while active, and parks the pointer at x = -100 when inactive.
 */
using UnityEngine;

public class Finger : MonoBehaviour 
{
	public Transform startTran;
	public Vector3 startOffset;

	public Transform endTran;
	public Vector3 endOffset;

	public Animator myAnimator;
	public Transform myTransform;

	//State Machine State!
	public int state;

	public float timer;

	public bool active;

	public void activate(Transform fromTran, Transform toTran, Vector3 fromOffset, Vector3 toOffset)
	{
		startTran = fromTran;
		endTran = toTran;
		startOffset = fromOffset;
		endOffset = toOffset;

		state = 0;
		active = true;
	}

	void Update()
	{
        if(active)
		{
			if(state == 0)
			{
				state = 1;
				myAnimator.Play("click", 0, 0f);
				timer = 0;
				myTransform.position = startTran.position + startOffset;
			}
			else if(state == 1)
			{
				timer += Time.deltaTime;
				myTransform.position = startTran.position + startOffset;

				if(timer >= 0.35f)
				{
					timer = 0;
					state = 2;
				}
			}
			else if(state == 2)
			{
				// Each frame closes a deltaTime*4 share of the remaining gap, about 6.7 percent at
				// 60 frames per second, so the pointer eases toward the end point.
				myTransform.position = Vector3.Lerp(myTransform.position, endTran.position + endOffset, Time.deltaTime * 4);
				timer += Time.deltaTime;

				// Equal start and end transforms skip the drag wait.
				if(timer >= 0.6f || startTran == endTran)
				{
					timer = 0;
					state = 3;
				}
			}
			else if(state == 3)
			{
				state = 4;
				myAnimator.Play("release", 0, 0f);
			}
			else if (state == 4)
			{
				myTransform.position = Vector3.Lerp(myTransform.position, endTran.position + endOffset, Time.deltaTime * 4);
				timer += Time.deltaTime;

				if(timer >= 0.6f)
				{
					timer = 0;
					state = 0;
				}
			}
		}
		else
		{
			state = 0;
			myTransform.position = new Vector3(-100, 0, 0);
		}
	}
}
