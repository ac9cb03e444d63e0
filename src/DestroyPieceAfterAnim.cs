/*
 * Destroys the piece on the animator's object when the animated state exits.
 */
using UnityEngine;

public class DestroyPieceAfterAnim : StateMachineBehaviour {

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.GetComponent<PieceBase>().DestroyPiece();
    }
}
