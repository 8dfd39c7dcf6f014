using System.Collections.Generic;
using UnityEngine;

// EstatisticasLocal é uma classe para guardar estatisticas do jogo que não estao na classe de player
// presedente: dados do último match como: velocidade final da bola no gol
public class GameStatsDm : MonoBehaviour {

    List<int> matchGoalBallSpeeds = new List<int>();                            // velocidades da bola em cada gol

    /// <summary>
    /// Worked example: raw speed 400 scaled by 0.25 is 100. A 0.09 spread gives a random value from
    /// 91 to 109, then rounded.
    /// </summary>
    public float ballSpeedScale = 0.25f;                                        // escala a velocidade da bola para a velocidade utilizada no placar indicador
    public float ballSpeedRandomVar = 0.09f;                                    // fração da velocidade usada como variação aleatória no placar

    void OnEnable() {
        BallManager.onGoal += HandleGoal;                                       // acessa o evento de gol
        GameStateManager.onStateChanged += HandleStateChanged;                  // altera para escutar a mundaça dos estados
    }

    void OnDisable() {
        BallManager.onGoal -= HandleGoal;                                       // retira o evento de gol
        GameStateManager.onStateChanged -= HandleStateChanged;                  // retira o evento de mudança de estados
    }

    void HandleGoal(int playerToScore, float ballPosY, float ballSpeed, int superHitLevel) {

        // cria a variação do resultado
        float bSpeed = ballSpeed * ballSpeedScale;

        // poe uma variação de -0.09 a 0.09 da bola para não ficar muito exato o calculo e montar a velocidade
        float randomSpread = bSpeed * ballSpeedRandomVar;
        // The jitter is random, so the same raw goal speed can record different values.
        int intBSpeed = Mathf.RoundToInt(bSpeed + Random.Range(-randomSpread, randomSpread));

        // adiciona na lista
        matchGoalBallSpeeds.Add(intBSpeed);

    }

    void HandleStateChanged(GameStateManager.GameState enteredState, GameStateManager.GameState prevState) {

        // reseta a cada stage de inicio a velocidade para nao observer a do ultimo game
        if (enteredState == GameStateManager.GameState.INITPLAY)
            matchGoalBallSpeeds.Clear();

    }


    public int GetLastGoalBallSpeed() {
        
        // Returns 0 when no goal has been recorded yet.
        if (matchGoalBallSpeeds.Count > 0) {
            return matchGoalBallSpeeds[matchGoalBallSpeeds.Count - 1];
        }

        return 0;
    }
}
