/*
 * Samples the followed sphere target on every physics step into a single reused GameRecord, taking
 * positions every fifth step and angular velocity and ground normal every twentieth. Init creates
 * the one recorder object. SetFenlanoTarget must be called before recording, since FixedUpdate
 * reads the target directly. StartRecording stamps these sampling settings into the record.
 */
using UnityEngine;

namespace Fenlano
{
    public class GameRecorder : MonoBehaviour
    {
        private const int positionRezolution = 5;
        private const int positionPrecision = 3;
        private const int angularVelocityRezolution = 1 * 20;
        private const int angularVelocityPrecision = 3;
        private const int groundNormalRezolution = 1 * 20;
        private const int groundNormalPrecision = 3;
        static GameRecorder instance = null;
        FenlanoTarget fenlanoTarget;
        GameRecord gameRecord;
        bool recording = false;
        int currentFrame = 0;

        public static GameRecorder Init()
        {
            if (instance == null)
            {
                var go = new GameObject("GameRecorder");
                instance = go.AddComponent<GameRecorder>();
            }
            return instance;
        }

        void FixedUpdate()
        {
            if (recording)
            {
                // Steps are counted from StartRecording: over 100 steps, positions get 20 samples
                // (steps 0, 5, …, 95) and the other two tracks get 5 each.
                if (currentFrame % positionRezolution == 0)
                {
                    gameRecord.positions.Add(fenlanoTarget.position);
                }

                if (currentFrame % angularVelocityRezolution == 0)
                {
                    gameRecord.angularVelocities.Add(fenlanoTarget.angularVelocity);
                }

                if (currentFrame % groundNormalRezolution == 0)
                {
                    gameRecord.groundNormals.Add(fenlanoTarget.groundNormal);
                }
                // The counter only advances while recording, so a pause leaves no gap in the
                // sample spacing.
                currentFrame++;
            }
        }

        public void SetFenlanoTarget(FenlanoTarget fenlanoTarget)
        {
            this.fenlanoTarget = fenlanoTarget;
        }

        public void StartRecording()
        {
            if (gameRecord == null)
            {
                gameRecord = new GameRecord();
            }
            else
            {
                // The existing record is reused, so any caller still holding it from GetGameRecord
                // sees its lists emptied here.
                gameRecord.Clear();
            }

            gameRecord.positionPrecision = positionPrecision;
            gameRecord.positionRezolution = positionRezolution;
            gameRecord.angularVelocityPrecision = angularVelocityPrecision;
            gameRecord.angularVelocityRezolution = angularVelocityRezolution;
            gameRecord.groundNormalPrecision = groundNormalPrecision;
            gameRecord.groundNormalRezolution = groundNormalRezolution;

            currentFrame = 0;
            recording = true;
        }

        public void PauseRecording()
        {
            // Only takes effect once at least one step has been recorded; before that, both pause
            // and continue do nothing.
            if (currentFrame > 0)
            {
                recording = false;
            }
        }

        public void ContinueRecording()
        {
            if (currentFrame > 0)
            {
                recording = true;
            }
        }

        public GameRecord GetGameRecord()
        {
            return this.gameRecord;
        }
    }
}
