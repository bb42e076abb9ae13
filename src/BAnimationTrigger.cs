/*
 * Plays the named clip with a cross-fade and, after that clip's length, cross-fades back to the
 * Animation component's default clip. DrawIcon supplies the gizmo icon.
 */
using UnityEngine;
using System.Collections;

public class BAnimationTrigger : BTrigger {
	
	public string animationName="nomeAnimazione";
	public Animation animation;
	
	
	public override void DrawIcon(Vector3 position){		
		Gizmos.DrawIcon(position, "animation icon.png");	
	}

	
	public void StartAnimation(){		
		animation.CrossFade(animationName , 0.5f);		
		StartCoroutine(WaitThenDoThings(animation[animationName].length ));				
	}
	
	
	IEnumerator WaitThenDoThings (float time)
	{
		yield return new WaitForSeconds(time);				
		animation.CrossFade(animation.clip.name , 0.5f);
		
		Debug.Log("Next Animation");
		
		
	}
	
}
