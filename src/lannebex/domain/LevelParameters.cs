using UnityEngine;
using lannebex.domain;

namespace lannebex.domain
{
    /// <summary>
    /// Holds level parameters for a level like base score and base time
    /// </summary>
    public class LevelParameters
    {

        /// <summary>
        /// Parameter order is score, time, item score, items to find, which differs from the
        /// assignment order below. Swapping the two middle ints still compiles silently.
        /// </summary>
        public LevelParameters(int baseScore, int baseTime, int itemScore, int itemsToFind)
        {
            this.BaseScore = baseScore;
            this.ItemScore = itemScore;
            this.BaseTime = baseTime;
            this.ItemsToFind = itemsToFind;
        }

        /// <summary>
        ///  BaseScore for gived level
        /// </summary>
        public int BaseScore
        {
            get;
            set;
        }

        public int ItemScore
        {
            get;
            set;
        }


        /// <summary>
        /// BaseTime for give leven in seconds
        /// </summary>
        public int BaseTime
        {
            get;
            set;
        }

        public int ItemsToFind
        {
            get;
            set;
        }
    }
}
