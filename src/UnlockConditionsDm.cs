/*
 * Holds a static reference to the PlayerStatsDm on the same object, set in Awake, and lets each
 * serializable UnlockCondition compare one chosen stat against its threshold. CheckIfUnlock reads
 * that static field, so it only works after an UnlockConditionsDm has run Awake.
 */
using UnityEngine;

// UnlockConditionsDm gerencia os scripts para desbloquear as itens do jogo
public class UnlockConditionsDm : MonoBehaviour {

    // VARIÁVEL IMPORTANTE PARA O CHECK
    public static PlayerStatsDm playerStatsDm;

    public enum UnlockConditionType {
        ULTRAHITLEVEL, GOALSPEED, HISCORE, SUPERHITCOUNT, ULTRAHITCOUNT, VIKING_SPIRIT
    };

    [System.Serializable]
    public class UnlockCondition {
        public UnlockConditionType type;
        /// <summary>
        /// Minimum value to reach; for example GOALSPEED with 40 unlocks once goalHighestSpeed is
        /// 40 or more.
        /// </summary>
        public int unlockCondInt;

        public bool CheckIfUnlock() {
            
            bool isUnlocked = false;
            // Each type compares one PlayerStatsDm field to unlockCondInt with >=; a type with no
            // case, such as VIKING_SPIRIT, leaves the result false.
            switch (type) {
                case UnlockConditionType.ULTRAHITLEVEL: 
                    if (playerStatsDm.ultraHitHighestLevel >= unlockCondInt)
                        isUnlocked = true;
                    break;
                case UnlockConditionType.GOALSPEED:
                    if (playerStatsDm.goalHighestSpeed >= unlockCondInt)
                        isUnlocked = true;
                    break;
                case UnlockConditionType.HISCORE:
                    if (playerStatsDm.timeAttackHiScore >= unlockCondInt)
                        isUnlocked = true;
                    break;
                case UnlockConditionType.SUPERHITCOUNT:
                    if (playerStatsDm.superHitCount >= unlockCondInt)
                        isUnlocked = true;
                    break;
                case UnlockConditionType.ULTRAHITCOUNT:
                    if (playerStatsDm.ultraHitCount >= unlockCondInt)
                        isUnlocked = true;
                    break;
            }

            return isUnlocked;
        }

    }
    
    void Awake () {
        // If several UnlockConditionsDm exist, the last Awake to run sets the shared field.
        playerStatsDm = GetComponent<PlayerStatsDm>();
    }
}
