/*
 * Runs the game's state machine and level lifecycle. Awake shows the menu or starts a game, and
 * Update reads input according to the current state. SpawnLevel instantiates a level prefab, finds
 * its named children, points their gc back here and switches hazards on by the four difficulty
 * counters. Potions raise those counters and the score, and hazards call PlayerGetsDamaged, which
 * reloads the same level after a one second coroutine. The stairs load the next level, and the orb
 * ends the game as a win or a loss depending on whether the score is still positive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class GameController : MonoBehaviour {
    /// <summary>
    /// Update acts only on MENU, GAME, LOSS and WIN, since STARTING has no branch, and
    /// PoisonShooter keeps firing only while the state is GAME.
    /// </summary>
    public enum GameState {
        STARTING,
        MENU,
        GAME,
        LOSS,
        WIN
    }
    public GameState currentState = GameState.MENU;
    public bool showInitialMenu = true;
    public GameObject initialMenu;
    public GameObject screenWin;
    public GameObject screenLoss;
    public GameObject gameUI;

    public Text scoreText;
    public Text winScore;
    public Text winText;

    /// <summary>
    /// These speeds multiply the input axes: raw input uses baseSpeedRaw and the smoothed axes use
    /// baseSpeedSmoothed, as chosen in SetDifficultyThings.
    /// </summary>
    public float baseSpeedRaw = 15;
    public float baseSpeedSmoothed = 19;
    private bool useRawInput = false;
    public float currentlyUsedSpeed = 0;
    /// <summary>
    /// score starts at initialScore, drops by one per second on levels other than 0, drops by 10
    /// per death and rises with each potion; GameIsOver treats any value above 0 as a win.
    /// </summary>
    private float score;
    private const float initialScore = 50;

    private GameObject mainChar;
    private MainChar mainCharClass;
    private GameObject tileGrid;
    private Tilemap tilemapGround;
    private Tilemap tilemapWalls;
    private Transform playerStartPos;

    private GameObject spikeHolder;
    private SpikeHolder[] spikes;

    private Stairs stairs;

    private Transform poisonShooterRoot;
    private PoisonShooter[] poisonShooters;

    private GameObject potionHolder;
    private Transform[] potionObject;
    private Potion[] potions;

    /// <summary>
    /// Set while the death delay runs; it blocks input, further damage and extra coroutines until
    /// SpawnLevel clears it.
    /// </summary>
    private bool gotKilled;
    public Sprite tileSprite;

    /// <summary>
    /// Weight of the previous velocity in the input blend; 0 means the input is applied directly.
    /// </summary>
    public float movingAverageCoeff = 0.0f;
    public float pastVelocityX = 0.0f;
    public float pastVelocityY = 0.0f;

    public GameObject currentLevelContainer;
    public GameObject[] levels;
    private int currentLevel;
    /// <summary>
    /// Index of the level that SpawnLevel instantiates; SpawnLevel moves it past the level it
    /// loads, and PlayerGetsDamaged rewinds it so that a death reloads the same level.
    /// </summary>
    public int nextLevel;
    public GameObject mainCharPrefab;
    public GameObject spikePrefab;
    public GameObject potionPrefab;
    /// <summary>
    /// Level layout as tile ids, 36 columns by 20 rows, where -1 marks a cell with no tile.
    /// </summary>
    public int[,] gridData;
    private Tilemap[] tms;

    /// <summary>
    /// Difficulty counters raised by potions and reset to 0 whenever level 0 spawns;
    /// SetDifficultyThings and SpawnLevel act on values from 0 to 2.
    /// </summary>
    public uint difficultyTraps;
    public uint difficultyEnemies;
    public uint difficultyControls;
    public uint difficultyVisuals;

    /// <summary>
    /// cloudHost and triangleHost must be assigned before Awake, because their children are
    /// collected here and SetDifficultyThings later toggles them.
    /// </summary>
    private void Awake() {

        screenWin.SetActive(false);
        screenLoss.SetActive(false);
        clouds = cloudHost.GetComponentsInChildren<Cloud>();
        triangles = triangleHost.GetComponentsInChildren<Triangle>();


        // With the menu turned off, play starts at the nextLevel set in the inspector instead of
        // at level 0.
        if(showInitialMenu) {
            currentState = GameState.MENU;
            ShowMenu();
            HideUI();
        } else {
            HideMenu();
            StartNewGame(true);
        }
    }

    /// <summary>
    /// When initial is true, the inspector-set nextLevel is kept; a restart from the menu, loss or
    /// win screen goes back to level 0. In both cases score is reset to initialScore before
    /// spawning.
    /// </summary>
    private void StartNewGame(bool initial) {
        currentState = GameState.GAME;
        screenLoss.SetActive(false);
        screenWin.SetActive(false);
        score = initialScore;

        if(initial) {
            currentLevel = nextLevel;
        } else {
            currentLevel = 0;
            nextLevel = 0;
        }
        
        SpawnLevel();
        ShowUI();
        // Runs after SpawnLevel, which for level 0 has already zeroed the counters and applied
        // them once.
        SetDifficultyThings();
    }

    /// <summary>
    /// Maps counters to settings. Controls 0 uses raw axes at baseSpeedRaw, 1 uses smoothed axes at
    /// baseSpeedSmoothed, and 2 adds a 0.2 velocity blend. Visuals 0 hides clouds and triangles, 1
    /// shows triangles, and 2 shows both. A counter above 2 matches no branch, so the settings from
    /// the last matched value stay.
    /// </summary>
    private void SetDifficultyThings() {
        if(difficultyControls == 0) {
            useRawInput = true;
            currentlyUsedSpeed = baseSpeedRaw;
            movingAverageCoeff = 0.0f;
        } else if(difficultyControls == 1) {
            useRawInput = false;
            currentlyUsedSpeed = baseSpeedSmoothed;
            movingAverageCoeff = 0.0f;
        } else if(difficultyControls == 2) {
            useRawInput = false;
            currentlyUsedSpeed = baseSpeedSmoothed;
            movingAverageCoeff = 0.2f;
        }
        if(difficultyVisuals == 0) {
            cloudHost.SetActive(false);
            triangleHost.SetActive(false);
        } else if(difficultyVisuals == 1) {
            cloudHost.SetActive(false);
            triangleHost.SetActive(true);
        } else if(difficultyVisuals == 2) {
            cloudHost.SetActive(true);
            triangleHost.SetActive(true);
        }

    }

    private void ShowMenu() {
        initialMenu.SetActive(true);

    }
    private void HideMenu() {
        initialMenu.SetActive(false);
    }

    /// <summary>
    /// Tears down everything the previous spawn created; potions are instantiated at the scene
    /// root, not under the container, so they are destroyed one by one.
    /// </summary>
    private void ClearGame() {
        clearLevel();
        if(currentLevelContainer != null) {
            Destroy(currentLevelContainer);
        }
        if(potionHolder != null) {
            Destroy(potionHolder);
        }
        if(potions != null) {
            for(int i = 0; i < potions.Length; i++) {
                Destroy(potions[i].gameObject);
            }
            potions = null;
        }
        Destroy(mainChar);
        poisonShooters = null;
        poisonShooterRoot = null;
        playerStartPos = null;
        spikeHolder = null;
        tileGrid = null;
        tilemapGround = null;
        tilemapWalls = null;
        potionHolder = null;
        potions = null;
    }

    /// <summary>
    /// Order matters here: ClearGame runs first, then the container is created, then the player,
    /// because angels need mainChar as their target and the tilemaps must exist before
    /// ScrapeScreen. Stairs, Orb, Potions, Shooters, Angels and Slimes are optional, while
    /// PlayerStart, Grid and Spikes are looked up without a null check.
    /// </summary>
    public void SpawnLevel() {
        gotKilled = false;
        ClearGame();

        currentLevelContainer = Instantiate(levels[nextLevel], new Vector3(0, 0, 0), Quaternion.identity);
        currentLevel = nextLevel;
        // Level 0 always starts with every difficulty counter at 0.
        if(currentLevel == 0) {
            difficultyTraps = 0;
            difficultyEnemies = 0;
            difficultyControls = 0;
            difficultyVisuals = 0;
            SetDifficultyThings();
        }
        //Stairs
        stairs = currentLevelContainer.transform.Find("Stairs")?.GetComponent<Stairs>();
        if(stairs != null) {
            stairs.gc = this;
        }

        //PlayerStart
        playerStartPos = currentLevelContainer.transform.Find("PlayerStart");
        tileGrid = currentLevelContainer.transform.Find("Grid").gameObject;
        tilemapGround = tileGrid.transform.Find("TilemapWalkable").GetComponent<Tilemap>();
        tilemapWalls = tileGrid.transform.Find("TilemapWalls").GetComponent<Tilemap>();
        
        mainChar = Instantiate(mainCharPrefab, playerStartPos.transform.position, Quaternion.identity);
        mainCharClass = mainChar.GetComponent<MainChar>();

        //Orb
        Transform orb = currentLevelContainer.transform.Find("Orb");
        if(orb != null) {
            orb.GetComponent<FinalOrb>().gc = this;
        }
        //Potions
        Transform potionsRoot = currentLevelContainer.transform.Find("Potions");
        if(potionsRoot != null) { 
            potionHolder = potionsRoot.gameObject;   
            if(potionHolder != null) {
                // GetComponentsInChildren returns the holder's own Transform first, so the copy
                // skips index 0, and each remaining transform marks a potion whose name picks its
                // type. For example, a holder with three markers returns four transforms and
                // yields three potions.
                Transform[] pp = potionHolder.GetComponentsInChildren<Transform>();
                potionObject = new Transform[pp.Length - 1];
                System.Array.Copy(pp, 1, potionObject, 0, potionObject.Length);
                
                potions = new Potion[potionObject.Length];
                for(int i = 0; i < potions.Length; i++) {
                    potions[i] = Instantiate(potionPrefab, potionObject[i].position, Quaternion.identity).GetComponent<Potion>();
                    potions[i].setType(potionObject[i].name);
                    potions[i].gc = this;
                }
            }
        }
        //Shooters
        poisonShooterRoot = currentLevelContainer.transform.Find("Shooters");
        if(poisonShooterRoot != null) { 
            poisonShooters = poisonShooterRoot.GetComponentsInChildren<PoisonShooter>();
            for(int i = 0; i < poisonShooters.Length; i++) {
                poisonShooters[i].gc = this;
                // Poison shooters need traps at 2 or more, while spikes below need 1 or more.
                if(difficultyTraps >= 2) {
                    poisonShooters[i].StartPoison();
                }
            }
        }
        //Spikes
        spikeHolder = currentLevelContainer.transform.Find("Spikes").gameObject;
        spikes = spikeHolder.GetComponentsInChildren<SpikeHolder>();
        for(int i = 0; i < spikes.Length; i++) {
            spikes[i].gc = this;
            if(difficultyTraps >= 1 ) {
                spikes[i].startSpikes();
            }
        } 
        //Angels
        Transform angelHolder = currentLevelContainer.transform.Find("Angels");
        if(angelHolder != null) {
            Angel[] angels = angelHolder.GetComponentsInChildren<Angel>();
            for(int i = 0; i < angels.Length; i++) {
                angels[i].target = mainChar.transform;
                angels[i].gc = this;
            }
        }
        // Angels appear only when enemies is 2 or more, and slimes below only when it is 1 or
        // more; otherwise their holder is deactivated.
        if(difficultyEnemies < 2 && angelHolder != null) {
            angelHolder.gameObject.SetActive(false);
        }

        //Slimes
        Transform slimeHolder = currentLevelContainer.transform.Find("Slimes");
        if(slimeHolder != null) {
            Slime[] slime = slimeHolder.GetComponentsInChildren<Slime>();
            for(int i = 0; i < slime.Length; i++) {
                slime[i].gc = this;
            }
        }
        if(difficultyEnemies < 1 && slimeHolder != null) {
            slimeHolder.gameObject.SetActive(false);
        }


        
        // nextLevel equals currentLevel at this point, so this moves it to the following level; on
        // the last level it stays put, and reaching the stairs reloads that same level.
        if(currentLevel + 1 < levels.Length) {
            nextLevel++;
        }

        // Walls are scraped after ground, so a wall tile overwrites the ground id in the same
        // cell.
        tms = new Tilemap[] {tilemapGround, tilemapWalls};
        ScrapeScreen();
        // The score is hidden on level 0, which also does not drain it.
        if(currentLevel == 0) {
            scoreText.enabled = false;
        } else {
            scoreText.enabled = true;
        }
    }

    /// <summary>
    /// Resets the layout grid so that every cell is -1 before a new level is scraped.
    /// </summary>
    private void clearLevel() {
        gridData = new int[36, 20];
         
        for (int i = 0; i < gridData.GetLength(0); i++)
            for (int j = 0; j < gridData.GetLength(1); j++)
                gridData[i, j] = -1;
    }

    /// <summary>
    /// Each potion colour raises one difficulty counter and adds its score bonus, then reapplies
    /// settings and refreshes the score text. For example, a y2 potion at controls 1 raises it to
    /// 2, turns on the velocity blend and adds 40.
    /// </summary>
    public void TriggerPotion(Potion.potionTypes type) {
        switch(type) {
            case Potion.potionTypes.y1:
                difficultyControls++;
                score += 20;
                break;
            case Potion.potionTypes.y2:
                difficultyControls++;
                score += 40;
                break;
            case Potion.potionTypes.g1:
                difficultyTraps++;
                score += 50;
                break;
            case Potion.potionTypes.g2:
                difficultyTraps++;
                score += 50;
                break;
            case Potion.potionTypes.r1:
                difficultyVisuals++;
                score += 20;
                break;
            case Potion.potionTypes.r2:
                difficultyVisuals ++;
                score += 40;
                break;
            case Potion.potionTypes.b1:
                difficultyEnemies ++;
                score += 50;
                break;
            case Potion.potionTypes.b2:
                difficultyEnemies ++;
                score += 50;
                break;
            
        }
        SetDifficultyThings();
        UpdateUI();
    }


    void Start() {
    }

    void Update() {

        // Space on the menu always starts from level 0.
        if(currentState == GameState.MENU) {
            if(Input.GetKeyDown(KeyCode.Space)) {
                HideMenu();
                currentState = GameState.GAME;
                StartNewGame(false);
            }
        } else if(currentState == GameState.GAME) {
            if(!gotKilled) {

                float horizontal;
                float vertical;

                if(useRawInput) {
                    horizontal = Input.GetAxisRaw("Horizontal") * currentlyUsedSpeed; 
                    vertical = Input.GetAxisRaw("Vertical") * currentlyUsedSpeed;
                } else {
                    horizontal = Input.GetAxis("Horizontal") * currentlyUsedSpeed; 
                    vertical = Input.GetAxis("Vertical") * currentlyUsedSpeed;
                }
                
                // Blends new input with the remembered velocity: with coeff 0.2, input 19 and past
                // 0, this gives 0.8*19 + 0.2*0 = 15.2.
                float velocityX = Mathf.Lerp(horizontal, pastVelocityX, movingAverageCoeff);
                float velocityY = Mathf.Lerp(vertical, pastVelocityY, movingAverageCoeff);

                // The remembered velocity eases toward the applied one by a deltaTime fraction per
                // frame; at 0.02 s, a velocity of 15.2 moves it from 0 to 0.304. It updates at
                // every control level but only matters when movingAverageCoeff is non-zero.
                pastVelocityX += (velocityX - pastVelocityX) * Time.deltaTime;
                pastVelocityY += (velocityY - pastVelocityY) * Time.deltaTime;


                mainCharClass.SetVelocity(velocityX, velocityY);

                // T respawns from nextLevel, which already points at the following level unless
                // this is the last one; Y fires every spike.
                if(Input.GetKeyDown(KeyCode.T)) {
                    SpawnLevel();
                }
                if(Input.GetKeyDown(KeyCode.Y)) {
                    for(int i = 0; i < spikes.Length; i++) {
                        spikes[i].startSpikes();
                    }
                }
                if(currentLevel != 0) {
                        score -= Time.deltaTime;
                }
                
            } else {
                // While dead, the character is held still; MainChar.GotKilled runs its effects
                // only once even though it is called every frame.
                mainCharClass.SetVelocity(0, 0);
                mainCharClass.GotKilled();
            }
            UpdateUI();
            
        } else if(currentState == GameState.LOSS) {
            if(Input.GetKeyDown(KeyCode.Space)) {
                StartNewGame(false);
            }
        } else if(currentState == GameState.WIN) {    
            if(Input.GetKeyDown(KeyCode.Space)) {
                StartNewGame(false);
            }
        }
    }
    
    /// <summary>
    /// Copies tile ids from both tilemaps into gridData, mapping array cell (j, k) to tile (j - 18,
    /// k - 10): cell (0, 0) reads tile (-18, -10) and cell (35, 19) reads tile (17, 9). Cells with
    /// no tile in either map keep -1.
    /// </summary>
    private void ScrapeScreen() {
        for(int i = 0; i < tms.Length; i++) {
            Tilemap tm = tms[i];
            for (int j = 0; j < gridData.GetLength(0); j++) {
                for (int k = 0; k < gridData.GetLength(1); k++) {
                    Vector3Int pos = new Vector3Int(j - 18, k - 10, 0);
                    TileBase tile = tm.GetTile(pos);
                    
                    if(tile != null) {
                        gridData[j, k] = TileNameToInt(tile.name);
                    }
                    
                }
            }
        }
    }
    /// <summary>
    /// Logs gridData with the top row first, so the output reads in the same orientation as the
    /// map.
    /// </summary>
    private void PrintData() {
        for (int k = gridData.GetLength(1) - 1; k >= 0; k--) {
        string log = "";
        for (int j = 0; j < gridData.GetLength(0); j++) {
            log += gridData[j, k] + "|";  
        }
        Debug.Log(log);
        }
    }
    
    /// <summary>
    /// The id is the text after the first underscore, so a name like ground_12 gives 12. A name
    /// with no underscore, or with a non-number after it, throws.
    /// </summary>
    private int TileNameToInt(string name) {
        if(name == null) return -1;
            return int.Parse(name.Split('_')[1]);
    }

    public void SpikesHappened(Vector3 spikePosition) {
    }

    public void StairsReached() {
        SpawnLevel();
    }

    /// <summary>
    /// The gotKilled guard makes sure overlapping hazards start only one death sequence. Rewinding
    /// nextLevel makes the delayed SpawnLevel reload the level the player died on.
    /// </summary>
    public void PlayerGetsDamaged() {
        if(gotKilled) return;
        Debug.Log("Player got damaged");
        nextLevel = currentLevel;
        gotKilled = true;
        StartCoroutine(WaitAfterKill(1.0f));
    }
    /// <summary>
    /// Waits waitTime seconds, then takes 10 points and respawns; SpawnLevel clears gotKilled.
    /// </summary>
    private IEnumerator WaitAfterKill(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        ReduceScore();
        SpawnLevel();
    }
    
    private void ReduceScore() {
        score -= 10f;
        UpdateUI();
    }

    private void InitUI() {
        
    }
    /// <summary>
    /// Shows the score truncated to an integer, and FAIL when it is 0 or below.
    /// </summary>
    private void UpdateUI() {
        if(score > 0) {
            scoreText.text = $"{(int)score}";
        } else {
            scoreText.text = $"FAIL";
        }
    }
    private void ShowUI() {
        gameUI.SetActive(true);
        UpdateUI();
    }
    private void HideUI() {
        gameUI.SetActive(false);
    }

    /// <summary>
    /// Any positive score wins. The rating comes from the first threshold met, so 290 gets the 280
    /// line, but a win with both enemies and traps at 0 replaces it with a fixed line. The state
    /// becomes WIN or LOSS, and on either one Space restarts the game.
    /// </summary>
    public void GameIsOver() {
        bool didWeWin = false;
        if(score > 0) {
            didWeWin = true;
        }
        Debug.Log($"Game is over, did we win:[{didWeWin}]");
        
        HideUI();
        ClearGame();
        cloudHost.SetActive(false);
        triangleHost.SetActive(false);
        screenLoss.gameObject.SetActive(false);
        screenWin.gameObject.SetActive(false);
        if(didWeWin) {
            currentState = GameState.WIN;
            winScore.text = $"{(int)score}";
            string commentText = "";
            if(score >= 350) {
                commentText = "You have a true heart of a WARRIOR!";
            } else if(score >= 280) {
                commentText = "You are close to being magnificent!";
            } else if(score >= 200) {
                commentText = "I see some real potential in you!";
            } else if(score >= 100) {
                commentText = "I've seen better";
            } else if(score >= initialScore) {
                commentText = "Did you even try?";
            } else {
                commentText = "Your result is really pathetic!";
            }
            if(difficultyEnemies == 0 && difficultyTraps == 0) {
                commentText = "Not much a challenge without hazards";
            }

            winText.text = commentText;
            screenLoss.SetActive(false);
            screenWin.SetActive(true);
        } else {
            currentState = GameState.LOSS;
            screenWin.SetActive(false);
            screenLoss.SetActive(true);
        }

    }

    //VISUALS
    public GameObject cloudHost;
    public GameObject triangleHost;
    /// <summary>
    /// Collected in Awake; the hosts themselves are toggled by SetDifficultyThings and hidden at
    /// game over.
    /// </summary>
    private Cloud[] clouds;
    private Triangle[] triangles;
}
