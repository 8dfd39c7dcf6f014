using System.Collections.Generic;
using UnityEngine;

// PlayerController gerencia os input do jogador para todas as ações gera
public class PlayerController : MonoBehaviour {

    // Config
    public Rect touchableScreenAreaRatio = new Rect(0, 0, 0.5f, 1);     // área onde o jogador poderá encostar para criar movimentos de input
    /// <summary>
    /// Both rects are ratios of the screen (0..1). The touch rect is converted to device pixels and
    /// the move rect to game units, so they are measured in different spaces.
    /// </summary>
    public Rect movableScreenAreaRatio = new Rect(0, 0, 0.5f, 1);       // o quanto ele pode mover a raquete dentro da área a disposição 

    // Managers
    private PlayerManager playerManager;
    private ScreenManager screenManager;
    private BallManager ballManager;

    // Refs
    [HideInInspector]
    public PlayerDef mPlayerDef;                                        // definição do jogador atual
    [HideInInspector]
    public Transform mTransform;                                        // transform ref            
    [HideInInspector]
    public Transform mBatTransform;                                     // transform da raquete. Usado em diversos cálculos de colisão
    private Vector2 mBatLastPos;                                        // última posição da raquete para cálculos de velocidade

    // Player Id
    public int playerId = 0;                                            // 0 == jogador 1 é o da esquerda 1 == jogador 2 da direita
    [HideInInspector]
    public int otherPlayerId;                                           // id do outro jogador

    // Movimento & Movimento
    public enum PlayerState {                                           // quais são os estados do jogador
        TAUNT, SERVE, PLAY, RECOVER, SHRECOVER, RESULT, STOP
    };
    public PlayerState playerState = PlayerState.STOP;                  // estado atual instanciado
    public Vector2 currentMove = Vector2.zero;                          // qual o vetor resultante de maior movimento atual do jogador

    // Input
    private Rect touchableScreenArea;                                   // area onde podemos recever imput ( no game estará meio a meio para cada player )
    private Rect movableScreenArea;                                     // area onde podemos mover o game mais um buffer

    // Touch
    private float touchStartTime;                                       // o inicio do toque usado para saber se o player tocou para dar o ultra shot                           
    /// <summary>
    /// -Vector2.one is the "no touch" marker across this class. Every state that ignores input
    /// resets it to this value so the next move starts fresh and does not jump.
    /// </summary>
    private Vector2 touchLastPosition = -Vector2.one;                   // o inicio da posição do toque, usado para calcular a magnitude do deslocamento atual e somar ao outro toque
    /// <summary>
    /// -1 means no finger is owned. The other player's controller reads this field to skip fingers
    /// already claimed here.
    /// </summary>
    private int currentTouchId = -1;                                    // id do touch atual. Será usado dependendo se está mudando o touch durante o uso de status, como RECOVER 

    // BatPos
    [HideInInspector]
    public Rect batRect;                                                // posição atual da raquete

    // Positions
    private Vector3 startPos;                                           // posição inicial do player num eixo 0 - 480 / -320 - 320
    /// <summary>
    /// Holds at most three entries (trimmed in FixedUpdate). Index 0 is the oldest. Readers index
    /// [0] directly, so they fail if called before the first FixedUpdate.
    /// </summary>
    private List<Vector2> lastPositions = new List<Vector2>();          // as últimas posições do player, usado para criar hitbox da raquete, hitzone do ataque e calcular speed da raquete 

    // Recovery
    private float recoveryStartTime = -1;                               // tempo em que começou o shRecovery
    /// <summary>
    /// Recovery ends when recoveryStartTime + recoveryDuration &lt;= TimeManager.time. With both
    /// fields at -1 that sum is -2, so a fresh player counts as recovered.
    /// </summary>
    private float recoveryDuration = -1;                                // tempo descontativo na chance do player de fazer algo
    
    // Events Callback
    public delegate void StateChanged(PlayerState nState);              // status do evento de mudança de estado do player
    public event StateChanged onStateChanged;                           // Evento do C# para notificar alguçem que o player mudou de estado aplicando o StateChanged
    public delegate void NormalHit();                                   // mesma estrutura dos StateChange
    public event NormalHit onNormalHit;                                 
    public delegate void SuperHit(int superHitLevel, bool isHit);       // mesma estrutura dos StateChange
    public event SuperHit onSuperHit;                                 
    public delegate void Insult();                                      // mesma estrutura dos StateChange
    public event Insult onInsult;                                       
    public delegate void SuperHitFail();                                // mesma estrutura dos StateChange
    public event SuperHitFail onSuperHitFail;                        
    public delegate void Recovered();                                   // mesma estrutura dos StateChange
    public event Recovered onRecovered;                               



    // UNITY METHODS

    void Awake () {

        // instancia os refs dos managers 
        playerManager = Managers.GameManagers.GetComponent<PlayerManager>();
        screenManager = Managers.GameManagers.GetComponent<ScreenManager>();
        ballManager = Managers.GameManagers.GetComponent<BallManager>();

        // busca os refs do player atual
        mTransform = this.transform;                                                // transform atual                     
        mBatTransform = mTransform.GetChild(0);                                     // transform da raquete para calculo de colisões e uso                     
        mPlayerDef = GetComponent<PlayerDef>();                                     // def do player atual

        // calcula as áreas de input
        touchableScreenArea = screenManager.ConvertRectRatioToScreenRect(touchableScreenAreaRatio);     // calcula a area de input na resolução do device atual
        movableScreenArea = screenManager.ConvertRectRatioToGameRect(movableScreenAreaRatio);           // calcula as área de movimento na resolução atual de referência do jogo

    }

    void Start () {
        startPos = mTransform.position;                 // instancia posição inicial do player
        // Only ids 0 and 1 are expected. Any other id maps the other player to 0.
        otherPlayerId = playerId == 0 ? 1 : 0;          // instancia o id do player 2
    }
  
    void Update () {

        // se o timer do jogo está pausado retorna
        if (TimeManager.isPaused)
            return;

        // expõe o move do jogador localmente
        Vector2 playerMove = Vector2.zero;

        // confere os estados antes de checar a movimentação do player
        switch (playerState) {
            

            // PLAY: estado para permitir que o player possa jogar normalmente 
            case PlayerState.PLAY:
                playerMove = CheckMove();                                   // checa movimento do player 
                DoMove(playerMove);                                         // move o player                                          
                // Must run after CheckMove. CheckMove returns the difference from this stored
                // position, so storing it first would make every move zero.
                touchLastPosition = GetMyTouchPosition();                   // guarda a última posição para calcular o próximo movimento
                CheckSuperHit();                                            // checa o input para possivelmente ativar o superhit
                break;


            case PlayerState.SERVE:

                playerMove = CheckMove();                                   // checa movimento do player 
                DoMove(playerMove);                                         // move o player                                          
                touchLastPosition = GetMyTouchPosition();                   // guarda a última posição para calcular o próximo movimento
                CheckSuperHit();                                            // checa o input para possivelmente ativar o superhit

                break;


            // recover: player está em recuperação, não pode dar toque na bola, os valores do input não são registrados para evitar conflitos;
            case PlayerState.RECOVER:
                if (CheckIfRecovered()) {
                    playerState = PlayerState.PLAY;
                    if (onRecovered != null)
                        onRecovered();
                }
                // Clearing the last position stops the first touch after recovery being read as
                // one large drag from an old point. The touch is still tracked, as in STOP, so a
                // lifted finger's id is let go.
                GetMyTouchPosition();
                touchLastPosition = -Vector2.one;                               // reseta o input 
                break;

            
            // shrecover: igual o recover porém chamado quando ele ativa uma jogada especial
            case PlayerState.SHRECOVER:
                if (CheckIfRecovered()) {

                    // caso a bola esteja no estado de server e o player de servir é ele ja devolve para ele o estado serve, caso contrário toca normalmente
                    if (ballManager.ballState == BallManager.BallState.SPAWN || ballManager.ballState == BallManager.BallState.SERVE) {
                        // Reads as inverted: this player gets SERVE only when it is not the one
                        // set to receive.
                        if (ballManager.playerToReceive != this.playerId)
                            playerState = PlayerState.SERVE;
                        else
                            playerState = PlayerState.PLAY;
                    }else{
                        playerState = PlayerState.PLAY;
                    }

                    if (onRecovered != null)
                        onRecovered();
                }
                GetMyTouchPosition();
                touchLastPosition = -Vector2.one;                               // reseta o input
                break;
            

            // STOP: evitando pegar o toque como movimento do player durante a pause, result e children
            case PlayerState.STOP:
                // The return value is not used. The call still updates currentTouchId so the other
                // player's finger filter stays correct while stopped.
                GetMyTouchPosition();
                CheckInsult();
                touchLastPosition = -Vector2.one;
                break;

            // RESULT: estado em que o jogador não pode receber input
            case PlayerState.RESULT:
                touchLastPosition = -Vector2.one;
                break;
        }
    }

    void FixedUpdate() {

        // se o timer do jogo está pausado retorna
        if (TimeManager.isPaused)
            return;

        // a cada update pega o bat pos
        batRect = GetBatRect();

        switch (playerState) {
            case PlayerState.PLAY:

                break;

            case PlayerState.SERVE:

                break;

            case PlayerState.RECOVER:

                break;

            case PlayerState.SHRECOVER:

                break;
        }


        // This stores the player root position, not the bat position. GetBatRect adds the
        // root-to-bat offset back when it uses these entries.
        lastPositions.Add(mTransform.position);                                 // guarda a posição do bat para a detecção de velocidade e colisão
        // apenas mantem as 3 últimas posições 
        if (lastPositions.Count > 3)
            lastPositions.RemoveAt(0);

    }

    // INTERACTIONS

    void ActivateSuperHit() {

        // instancia o flag
        bool isHit = false;

        // caso seja para servir checa se a bola está no estado de servir e chama o serve na ball manager, caso contrário checa qual o nível do superhit e tenta dar o shot chamando no ball manager a função
        if (playerState == PlayerState.SERVE) {
            // check se a bola está no estado de servir
            if (ballManager.ballState == BallManager.BallState.SERVE) {
                // serve a bola efetivamente
                ballManager.ServeBall();
                isHit = true;
            }
        } else {
            // tenta da o ultra shot na bola para o nível setado
            isHit = ballManager.CheckSuperHit(this);
        }


        // Worked example: with base recovery 1.0 and a charge time of 0.5, a level-2 hit that
        // lands locks the player for 1.5. A miss always gets only the base time.
        float recoveryTime = playerManager.superHitRecoveryDuration;

        // ultra hits demoram mais para carregar backtime
        if (ballManager.superHitLevel > 1 && isHit)
            recoveryTime += ballManager.multiSuperHitChargeTime;

        // Recovery is set whether or not the shot connected, so a failed tap still costs the base
        // recovery time.
        SetRecovery(recoveryTime, true);


        // caso o jogador tenha ativado e não consiga ataca, chama o evento
        if (!isHit && onSuperHitFail != null)
            onSuperHitFail();

        if (onSuperHit != null)
            onSuperHit(ballManager.superHitLevel, isHit);

    }

    public void ActivateHit() {

        SetRecovery(playerManager.hitRecoveryDuration, false);
        
        // chama o evento de tomar hit para receber efeito no player
        if (onNormalHit != null)
            onNormalHit();
    }

    /// <summary>
    /// If t &lt;= 0 the player is already recovered, so the state is left unchanged.
    /// </summary>
    public void SetRecovery(float t, bool isSuperHit) {
        // registra o tempo de inicio e o tempo de fim da recuperação
        recoveryStartTime = TimeManager.time;
        recoveryDuration = t;

        // The check runs against the time just stored, so only a positive duration changes the
        // state.
        if (!CheckIfRecovered()) {
            if (isSuperHit)                                         // paraliza o player com status stun
                ChangePlayerState(PlayerState.SHRECOVER);
            else                                                                
                ChangePlayerState(PlayerState.RECOVER);
        }                                          
    }

    // CHECK INPUTS

    Vector2 CheckTapOnGameArea() {
        Vector2 tPos = -Vector2.one;

        for (var i = 0; i < Input.touchCount; i++) {

            // Only the first Began touch in this player's area records a start time. The loop then
            // stops, so an Ended touch later in the list is missed this frame.
            Touch touch = Input.touches[i];

            // caso o touch atual tenha terminado
            if (currentTouchId == touch.fingerId && touch.phase == TouchPhase.Ended) {
                    
                // guarda a posição atual do touch
                tPos = touch.position;

                // reseta o currentTouchId
                currentTouchId = -1;
                break;
            }

            // caso o touch comece guarda o tempo de inicio
            if (touch.phase == TouchPhase.Began && touchableScreenArea.Contains(touch.position)) {
                touchStartTime = TimeManager.time;
                break;
            }
        }

        return tPos;
    }

    void CheckInsult() {

        // CheckoTapOnGameArea retorna -one caso o player não tenha tocado na área, nesse caso retorna null
        Vector2 touchPosition = CheckTapOnGameArea();
        // Exact comparison with the -Vector2.one marker. A real touch exactly at (-1,-1) cannot
        // occur on screen.
        if (touchPosition == -Vector2.one)
            return;

        // caso a área seja correspondente e o tempo de input também
        if (
            touchableScreenArea.Contains(touchPosition) && 
            TimeManager.time - touchStartTime < playerManager.superHitActivationTiming
        ) {
            if (onInsult != null)
                onInsult();
        }
    }

    void CheckSuperHit() {

        // CheckoTapOnGameArea retorna -one caso o player não tenha tocado na área, nesse caso retorna null
        Vector2 touchPosition = CheckTapOnGameArea();
        if (touchPosition == -Vector2.one)
            return;

        // caso a área seja correspondente e o tempo de input também
        if (
            touchableScreenArea.Contains(touchPosition) && 
            TimeManager.time - touchStartTime < playerManager.superHitActivationTiming
        ) {
            // caso o player esteja andando muito e teoricamente não tivesse a intenção de super hit, ela é abortada
            if (GetMoveSynergy().sqrMagnitude < playerManager.superHitMaxMoveSensib)
                ActivateSuperHit();
        }
    }

    Vector2 GetMyTouchPosition() {

        Vector2 tPos = -Vector2.one;

        // guarda o ultimo touchId guardado, pois o novo pode ser null
        int localCurrentTouch = currentTouchId;

        // reseta o currentTouchId, caso o player levante um dos dedos, o count do Input Touch decrementará, desa forma validando se existe o fingeringID, caso não exista o currentTouchId será null
        currentTouchId = -1;

        // FIX DE DOIS TOQUES (conflitar entre um player e outro, que por sinal é um bug, NÃO RETIRE ESSE FIX)
        for (var i = 0; i < Input.touchCount; i++) {

            // caso não tenha designador escolhe o primeiro ( que sempre é do outro player devido a ordenação ) e designa o mesmo
            Touch touch = Input.touches[i];
            Vector2 touchPosition = touch.position;

            if (touchableScreenArea.Contains(touchPosition)) {

                // caso seja o mesmo finger id que o do outro player 
                if (touch.fingerId == playerManager.players[otherPlayerId].currentTouchId)
                    continue;

                // caso não seja nulo & caso seja diferente do atual
                if (localCurrentTouch != -1 && touch.fingerId != localCurrentTouch)
                    continue;


                // guarda a posição do player
                tPos = touchPosition;
                // guarda o número atual do touch na hora para futuras comparações
                currentTouchId = touch.fingerId;
                break;
            }
        }

        return tPos;
    }
    
    Vector2 CheckMove() {

        // guarda o ultimo touchId guardado, pois o novo pode ser null
        int localCurrentTouch = currentTouchId;
        // guarda a posição do touch atual
        Vector2 touchPosition = GetMyTouchPosition();

        // caso o toque seja em uma área válida
        if (touchPosition != -Vector2.one) {
            // caso o touch estivesse null, guarda a posição geral e como ainda não teve movimento retorna null
            if ((touchLastPosition == -Vector2.one) || (localCurrentTouch != currentTouchId))
                touchLastPosition = touchPosition;

            // retorna a diferença da posição atual para pegar no mínimo o movimento seguinte
            return touchPosition - touchLastPosition;

        // caso seja null retorna 0
        } else {
            return Vector2.zero;
        }
    }


    // MOVIMENTAÇÃO 


    void DoMove(Vector2 move) {
        
        // caso o input exista, ele passa por condições de checagem para validar os limítes dos movimentos e roda na direção atual, caso seja 0, enviando apenas o que este player está usando 
        if (move != Vector2.zero) {

            // checa se este movimento pode ser feito e ajusta quando necessário
            move = CheckPlayerMoveBoundaries(move);

            // transforma a posição de pixel para a posição atual do launcher e seta nos dois eixos 
            mTransform.localPosition += (Camera.main.ScreenToWorldPoint(move) - Camera.main.ScreenToWorldPoint(Vector3.zero)) * playerManager.moveSpeed;
        }

        // salva o movimento
        currentMove = move;
    }

    /// <summary>
    /// Clamps the move so the bat rect stays inside movableScreenArea, using the bat's current rect,
    /// so a second move before FixedUpdate starts from the new position. Example: xMin 0, bat xMin
    /// 5, move -8 gives a move of -5.
    /// </summary>
    Vector2 CheckPlayerMoveBoundaries(Vector2 move) {

        Rect currentBatRect = GetBatRect();

        // pega o tamanho da HitBox
        if (move.x < 0) {   // caso eu esteja movendo na esquerda, ou seja, no eixo transform.right
            if (move.x + currentBatRect.xMin < movableScreenArea.xMin)
                move.x = movableScreenArea.xMin - currentBatRect.xMin;
        } else {    // caso eu esteja movendo na direita
            if (move.x + currentBatRect.xMax > movableScreenArea.xMax)
                move.x = movableScreenArea.xMax - currentBatRect.xMax;
        }

        if (move.y < 0) {   // caso eu esteja movendo para baixo
            if (move.y + currentBatRect.yMin < movableScreenArea.yMin)
                move.y = movableScreenArea.yMin - currentBatRect.yMin;
        } else {    // caso eu esteja movendo para cima
            if (move.y + currentBatRect.yMax > movableScreenArea.yMax)
                move.y = movableScreenArea.yMax - currentBatRect.yMax;
        }

        return move;
    }

    bool CheckIfRecovered() {

        // Uses <=, so a zero duration counts as recovered at once.
        if (recoveryStartTime + recoveryDuration <= TimeManager.time)
            return true;

        return false;
    }

    // GET BAT RECT IN POSIOTION
    Rect GetBatRect(bool isLastPos = false) {

        // pega a variável size do player atual
        Vector2 batSize = playerManager.batSize;

        // se o flag isLast está ativo ele usa as ultimas 3 posições para fazer o cálculo do objeto no certo.
        // esta técnica é usada para compensar as posições do Raquette em 3 pixeis de distância que hÁ entre a interseção da hitbox com as frames anteriores da Raquette em High Speed hit
        Vector2 batPos = mBatTransform.position;
        if (isLastPos) {
            Vector2 posDif = mBatTransform.position - mTransform.position;
            // lastPositions holds root positions, so the current root-to-bat offset is added to
            // get the bat three physics steps ago.
            batPos = lastPositions[0] + posDif;
        }

        // se o jogador for o 2, o mesmo dá o flip no X, para fazer corretamente a conversão da posição do Spine para o bat deed
        if (playerId == 1)
            batPos.x -= batSize.x * screenManager.pixelToUnitRatio;

        // para o bat rect
        return screenManager.ConvertWorldPosToGameRect(batPos, batSize);
    }


    // FIXS

    // reseta a pposição do player
    public void ResetPos() {
        mTransform.position = startPos;
    }

    // puxa o player para a última posição da bola caso tenha atravessado o mesmo.
    public void FixPos(float ratio) {
            
        // pega a posição atual e a posição anterior de cada um
        Vector3 prevPos = new Vector3(lastPositions[0].x, lastPositions[0].y, 0);
        Vector3 dis = mTransform.position - prevPos;
        // ratio 0 moves back to the oldest stored position, 1 keeps the current one, and 0.5 lands
        // halfway.
        Vector3 fixedPos = prevPos + (dis * ratio);

        // aplica no player
        mTransform.position = fixedPos;

    }

    // CALCULA O BATRECT EM TODAS AS POSIÇÕES DEVIDO À VELOCIDADE QUE ELE SE MOVE
    public List<Rect> GetBatRects() {

        // cria as hitbox
        List<Rect> hitBoxes = new List<Rect>();
        Rect currentHitBox = batRect;
        Rect lastFrameHitbox = GetBatRect(true);

        // calcula a distancia que ele se moveu ( não pode utilizar o ltscreen.magnitude, pois o mesmo calcula a distancia geral e não no eixo x e y separadamente
        float disX = currentHitBox.x - lastFrameHitbox.x;
        float disY = currentHitBox.y - lastFrameHitbox.y;

        // arrendodamento da quantidade de hits no caso da disX ter uma soma com residuo no centésimo ou er uma dizima periodica
        int totalHits = Mathf.RoundToInt(Mathf.Abs(disX / currentHitBox.width));
        float moveX = disX / totalHits;
        float moveY = disY / totalHits;


        // guarda o primeiro frame
        hitBoxes.Add(lastFrameHitbox);

        // adiciona hitbox anteriores
        for (var i = 1; i < totalHits; i++) {
            hitBoxes.Add(new Rect(
                lastFrameHitbox.x + (moveX * i),
                lastFrameHitbox.y + (moveY * i),
                lastFrameHitbox.width,
                lastFrameHitbox.height
            ));
        }

        // guarda o ultimo frame
        hitBoxes.Add(currentHitBox);

        return hitBoxes;
    
    }


    public Rect GetSuperHitRect() {

        // pega a variável size do player atual
        Vector2 batSize = playerManager.SuperHitSize;
        Vector2 batPos = mBatTransform.position;

        // se o jogador for o 2, o mesmo dá o flip no X, para fazer corretamente a conversão da posição do Spine para o bat deed
        if (playerId == 1)
            batPos.x -= batSize.x * screenManager.pixelToUnitRatio;

        return screenManager.ConvertWorldPosToGameRect(batPos, batSize);
    }

    // CALCULA A VELOCIDADE DA RAQUETE NO SMASH POWER DA BOLA
    public Vector2 GetMoveSynergy() {

        // somatória do movimento 
        Vector2 sum = Vector2.zero;
        int count = 0;

        // pega a última posição
        Vector2 lastPos = lastPositions[0];

        // calcula a distancia entre as
        for (var i = 0; i < lastPositions.Count; i++) {
            sum += lastPositions[i];
            count++;
        }

        // calcula a média da posição
        if (count > 0) {
            sum /= count;
            // Returns the mean of the stored positions minus the oldest one, in pixels. Example: x
            // at 0, 3 and 6 has a mean of 3, so the result is 3 times unitToPixelRatio.
            sum -= lastPos;
        }

        return sum * screenManager.unitToPixelRatio;
    }


    // STATES

    public void ChangePlayerState(PlayerState nState) {
        playerState = nState;
        // Only this method raises onStateChanged. Assignments made directly in Update, such as on
        // recovery, do not raise it.
        if (onStateChanged != null)
            onStateChanged(nState);
    }
}
