/*
 * Describes one hit as a mutable record: a static factory sets the source and damage amount, and
 * optional Set methods fill in stun, recoil, death and devour data. Each setter returns the same
 * instance, so calls chain onto the factory result, for example DamageInfoConstructor(t, type,
 * 5f).SetCanBeStun(true, 1f).
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Util
{
    public class DamageInfo
    {
        public Transform DamageSource;
        public EDamageSource SourceType;
        public float DamageValue;
        public bool CanBeStun;
        public float StunTime;
        public bool CanBeRecoil;
        public Vector2 RecoilDirection;
        public float RecoilTime;
        public bool CauseDevour;
        public bool CauseDeath;

        /// <summary>
        /// Private so that instances only come from DamageInfoConstructor.
        /// </summary>
        private DamageInfo()
        {
            return;
        }

        public static DamageInfo DamageInfoConstructor(Transform damageSourceTransform, EDamageSource damageSourceType,
            float damageValue)
        {
            // Negative damage yields an instance with a null source, zero damage and all flags
            // false; setters chained afterwards still apply to it.
            if (damageValue < 0) return new DamageInfo();

            return new DamageInfo
            {
                DamageSource = damageSourceTransform,
                SourceType = damageSourceType,
                DamageValue = damageValue
            };
        }

        public DamageInfo SetCanBeStun(bool canBeStun, float stunTime)
        {
            CanBeStun = canBeStun;
            StunTime = stunTime;
            return this;
        }

        public DamageInfo SetCanBeRecoil(bool canBeRecoil, Vector2 recoilDirection, float recoilTime)
        {
            CanBeRecoil = canBeRecoil;
            RecoilDirection = recoilDirection;
            RecoilTime = recoilTime;
            return this;
        }

        public DamageInfo SetCauseDeath(bool causeDeath)
        {
            CauseDeath = causeDeath;
            return this;
        }

        public DamageInfo SetCauseDevour(bool causeDevour)
        {
            CauseDevour = causeDevour;
            return this;
        }
    }
}
