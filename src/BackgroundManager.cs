using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

// BackgroundManager gerencia a mundança dos backgrounds do jogo de acordo com a sessão de game, o background é sempre randomizado ao entrar em uma nova partida
public class BackgroundManager : MonoBehaviour {

    // parent configs
    [System.Serializable]
    public class Background {
        // bg level
        public Color camColor;                                                  // cor da parte de trás do bg
        public Color tintColor;                                                 // tint dos players
        // pontuation counter
        public Color digColor;                                                  // cor do placar
        
    }

    // config
    public SpriteRenderer bgSr;                                                 // referência do sprite
    public Camera bgCam;                                                        // referência da camera do placar
    public bool forceBg;                                                        // forçar o bg para sandbox mode
    public int forcedBgId;                                                      // forçar o bg ref para sandbox mode
    public List<Background> backgrounds = new List<Background>();              // lista de backgrounds
    public float resultToMenuTime = 0.56f;                                      // timing entre a mudança de background automática na transicao entre result para welcome


    // events delegator
    public delegate void BgChanged(Background nBg);
    public static event BgChanged onBgChanged;

	void OnEnable() {
        GameStateManager.onStateChanged += HandleStateChanged;                     // escuta os estados
    }

    void OnDisable() {
        GameStateManager.onStateChanged -= HandleStateChanged;                     // retira o listen de estados
    }

    void HandleStateChanged(GameStateManager.GameState enteredState, GameStateManager.GameState prevState) {
        switch (enteredState) {
            case GameStateManager.GameState.INITMENU:

                // caso seja a primeira vez que está entrando no init menu com a primeira pick desse BackgroundManager
                if (prevState == GameStateManager.GameState.SPLASHSCREEN) {
                    // The first menu picks immediately. Returning from RESULT or SETTINGS waits
                    // resultToMenuTime so the change happens during the transition.
                    PickRandomBackground();

                // caso seja a volta do game para o menu, ele pick um random 
                } else if (prevState == GameStateManager.GameState.RESULT || prevState == GameStateManager.GameState.SETTINGS) {
                    // delay para acompanhar a transição do initmenu
                    TimeManager.DelayedAction(resultToMenuTime, () => {
                        PickRandomBackground();
                    });
                }
                break;


            case GameStateManager.GameState.INITPLAY:
                // caso seja a volta do result direto para uma nova partida
                if (prevState == GameStateManager.GameState.RESULT) {
                    PickRandomBackground();
                }
                break;
        }
    }
	
    void PickRandomBackground() {

        // escolhe um background random
        if (!forceBg) {
            // Random.Range with ints excludes the upper bound, so any index is valid, but an empty
            // list throws.
            ChangeBackground(backgrounds[Random.Range(0, backgrounds.Count)]);
        // apenas usado para visualização do bg no sandbox mode
        } else {
            // forcedBgId is not bounds-checked against the list.
            ChangeBackground(backgrounds[forcedBgId]);
        }
    }

    // apenas seta as variáveis graficas
    void ChangeBackground(Background nBg) {
        bgSr.color = nBg.tintColor;
        bgCam.backgroundColor = nBg.camColor;
        if (onBgChanged != null)
            onBgChanged(nBg);
    }
}
