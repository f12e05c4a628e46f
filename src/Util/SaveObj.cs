using System;

namespace Util
{
    /// <summary>
    /// One save: play time, scene, save point and the player's mark level, in the order that
    /// GameManager writes and deconstructs it.
    /// </summary>
    [Serializable]
    public class SaveObj
    {
        public double CurrentGameTime;
        public int Scene;
        public int SavePoint;
        public int MaxMarkStacks;
        public int CurrentExp;
        public int NeedExp;
        public int LevelInterval;

        /// <summary>
        /// Some parameters are ints of the same type, so swapping two at a call site still
        /// compiles.
        /// </summary>
        public SaveObj(double currentGameTime, int scene, int savePoint, int maxMarkStacks, int currentExp,
            int needExp, int levelInterval)
        {
            CurrentGameTime = currentGameTime;
            Scene = scene;
            SavePoint = savePoint;
            MaxMarkStacks = maxMarkStacks;
            CurrentExp = currentExp;
            NeedExp = needExp;
            LevelInterval = levelInterval;
        }

        /// <summary>
        /// Outputs follow the constructor's order, so a positional deconstruction gives the fields
        /// back as they were written.
        /// </summary>
        public void Deconstruct(out double currentGameTime, out int scene, out int savePoint, out int maxMarkStacks,
            out int currentExp, out int needExp, out int levelInterval)
        {
            currentGameTime = CurrentGameTime;
            scene = Scene;
            savePoint = SavePoint;
            maxMarkStacks = MaxMarkStacks;
            currentExp = CurrentExp;
            needExp = NeedExp;
            levelInterval = LevelInterval;
        }

        public override string ToString()
        {
            // Example: "EXP 1/3 (+2)" means CurrentExp 1, NeedExp 3 and LevelInterval 2.
            return $"Save: {TimeTransfer.TimeFormat(CurrentGameTime)} played, scene {Scene}, save point {SavePoint}, " +
                   $"{MaxMarkStacks} marks, EXP {CurrentExp}/{NeedExp} (+{LevelInterval})";
        }
    }
}
