/*
 * Level item around a trampoline object kept under a child "LevelObject" that carries a Trampoline
 * component. Refresh rescales the trampoline body and its trigger collider from size, then updates
 * placement through RefreshLocation. PrepareForGame lifts the child to this item's parent, gives
 * it a trampoline-type SoundEmitter, and passes force and that emitter to the Trampoline. It has a
 * single surface at its own origin.
 */
using UnityEngine;
using CaltaLia;

namespace Fenlano
{
    public class LevelTrampoline : LevelItem
    {
        protected override GameObject levelObject
        {
            get
            {
                if (_levelObject == null)
                {
                    var levelObjectTransform = transform.Find("LevelObject");
                    if (levelObjectTransform != null)
                        _levelObject = levelObjectTransform.gameObject;
                    {
                        _levelObject.name = "LevelObject";
                    }
                }
                return _levelObject;
            }
        }

        Transform _trampolineBody;
        Transform trampolineBody
        {
            get
            {
                // The body is the parent transform of the Trampoline's trampoline object, looked
                // up once and cached.
                if (_trampolineBody == null)
                {
                    Trampoline trampoline = levelObject.GetComponent<Trampoline>();
                    _trampolineBody = trampoline.trampoline.transform.parent;
                }
                return _trampolineBody;
            }
        }

        Transform _trampolineTrigger;
        Transform trampolineTrigger
        {
            get
            {
                if (_trampolineTrigger == null)
                {
                    Trampoline trampoline = levelObject.GetComponent<Trampoline>();
                    _trampolineTrigger = trampoline.triggerCollider.transform;
                }
                return _trampolineTrigger;
            }
        }

        public float size=1.9f;
        public float force=10f;

        public override void Init()
        {
            base.Init();
        }

        public override void PrepareForGame()
        {
            levelObject.name = "Trampoline";
            levelObject.transform.SetParent(transform.parent);

            // The emitter is fetched or added, so a second prepare reuses it.
            SoundEmitter soundEmitter = levelObject.GetOrAddComponent_<SoundEmitter>();
            soundEmitter.type = SoundEmitterType.Trampoline;

            Trampoline trampoline = levelObject.GetComponent<Trampoline>();
            trampoline.force = force;
            trampoline.soundEmitter = soundEmitter;

            base.PrepareForGame();
        }

        public override void Refresh()
        {
            RefreshShape();
            RefreshLocation();
        }

        private void RefreshShape()
        {
            // Height stays at 1.9 while x and z follow size. The trigger is 0.63 of size and 0.1
            // thick, so size 2 gives a 1.26 by 1.26 trigger.
            trampolineBody.localScale = new Vector3(size, 1.9f, size);
            trampolineTrigger.localScale = new Vector3(size*0.63f, 0.1f, size*0.63f);
        }

        public override int GetSurfacesCount()
        { return 1; }
        public override OrientedPoint GetSurfacePoint(int surfaceIndex, Vector2 relativePosition, Space relativeTo = Space.World)
        {
            OrientedPoint p = OrientedPoint.zero;
            if (relativeTo == Space.World)
                p = TransformOrientedPoint(p);
            return p;
        }
    }
}
