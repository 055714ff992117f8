/*
 * Holds the Unity tag names used to identify level objects and the player. Each value must exactly
 * match a tag defined in the Unity project, because tag comparison is exact, so renaming a tag
 * there means changing it here.
 */
namespace Fenlano
{
    public static class Tags
    {
        public const string SLIPPERY = "Slippery";
        public const string PLAYER = "Player";
        public const string FINISH = "Finish";
        public const string CHECKPOINTV2 = "CheckpointV2";
        public const string CHECKPOINT = "Checkpoint";
        public const string SPAWNPOINT = "Spawnpoint";
        public const string LEVEL_KEY = "LevelKey";
        public const string COLLECTABLE = "Collectable";
        public const string PUSHBOX = "PushBox";
        public const string PUSHBALL = "PushBall";
    }
}
