/*
 * Launches a rigidbody along the trampoline's local forward axis. The actor's velocity along that
 * axis is replaced by force, and its other components are kept. A sound is then triggered and a
 * short bounce tween plays on the trampoline model. TrampolineTrigger calls OnTrigger when the
 * sphere enters.
 */
using DG.Tweening;
using UnityEngine;

namespace Fenlano {
    public class Trampoline : CustomMonoBehaviour {

        public Collider triggerCollider;
        public GameObject trampoline;
        public SoundEmitter soundEmitter;

        public float force = 10f;

        Sequence animationSeq;

        float trampolineInitialY;
        bool initAnimationData = true;

        public void SetForce(float newForce) {
            force = newForce;
        }


        public void OnTrigger(Rigidbody actor) {
            if (actor != null) {
                Vector3 jumpVelocity = Vector3.forward;
                jumpVelocity = transform.TransformDirection(jumpVelocity).normalized;

                Vector3 fromVel = transform.InverseTransformDirection(actor.velocity);
                // Dropping local z discards motion along the launch axis, so every hit leaves at
                // the same speed on that axis. For example, a local velocity of (2, 0, -5) with
                // force 10 becomes (2, 0, 10).
                fromVel.z = 0;
                fromVel = transform.TransformDirection(fromVel);

                actor.velocity = fromVel + jumpVelocity * force;

                if (soundEmitter != null) {
                    soundEmitter.HandleTrigger();
                }

                DoAnimation();

            }

        }

        void DoAnimation() {

            if (initAnimationData) {
                // The rest height is captured once, on the first bounce, so a bounce restarted
                // mid-tween still returns to the true rest height.
                trampolineInitialY = trampoline.transform.localPosition.y;
                initAnimationData = false;
            }

            // Kills any running bounce so two tweens never move the model at once.
            StopAnimation();

            animationSeq = DOTween.Sequence();
            animationSeq.SetAutoKill(true);

            animationSeq.Append(trampoline.transform.DOLocalMoveY(trampolineInitialY + 0.4f, 0.08f).SetEase(Ease.Linear).SetRelative(false));
            animationSeq.Append(trampoline.transform.DOLocalMoveY(trampolineInitialY, 0.08f).SetEase(Ease.Linear).SetRelative(false));

            animationSeq.Play();

        }

        void StopAnimation() {
            if (animationSeq != null) {
                animationSeq.Kill();
                animationSeq = null;
            }
        }
    }
}
