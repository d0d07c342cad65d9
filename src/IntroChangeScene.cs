/*
 * Loads the menu scene as soon as the animator enters the state that carries this behaviour.
 */
using UnityEngine;

public class IntroChangeScene : StateMachineBehaviour {

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		Application.LoadLevel ("menu");
	}
}
