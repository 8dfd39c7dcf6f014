using UnityEngine;

// AchievementsDm gerencia o sistema de conquistas do jogo
public class AchievementsDm : MonoBehaviour {

    // cada conquista possui dois id's, um para o IOS e outro para o Google Play
    [System.Serializable]
    public class Achievement {
        /// <summary>
        /// Each achievement carries separate ids for Google Play Games and iOS.
        /// </summary>
        public string name;
        public string idGPG;
        public string idIOS;
        /// <summary>
        /// Unlocking is decided by this condition against the stored player stats.
        /// </summary>
        public UnlockConditionsDm.UnlockCondition unlockCondition = new UnlockConditionsDm.UnlockCondition();      // andamento da conquista
        public bool isLocked = true;                                                                                // a conquista foi desbloqueada?
    }

}
