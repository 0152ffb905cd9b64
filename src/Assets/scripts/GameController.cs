using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Builds the board from the level file, shuffles it until a pair is free, then handles clicks,
/// undo, hints, theme switching and the end of the level.
/// </summary>
public class GameController : MonoBehaviour {

    /// <summary>
    /// Object for a single tile
    /// </summary>
    public GameObject tileType;

    /// <summary>
    /// Identifier for the single texture which belongs on the ground of the board instead of a tile.
    /// </summary>
    private const string groundMagicId = "ground";

    /// <summary>
    /// List of all tiles in the current level
    /// </summary>
    List<GameObject> tiles = new List<GameObject>();

    UIController uiController;

    /// <summary>
    /// The Tile Map.
    /// This is the tilemap with the size of the tilecount in each direction.
    /// </summary>
    public GameObject[, , ] tileMap;

    /// <summary>
    /// Calculated level dimensions. Updated after a new mahjong level is loaded.
    /// </summary>
    public Vector3 mapSize = new Vector3( 0, 0, 0 );

    /// <summary>
    /// Calculated level offset for each layer. Updated after a new mahjong level is loaded.
    /// </summary>
    public Vector3 offsetForEachLayer = new Vector3( 0, 0, 0 );

    /// <summary>
    /// Textures for the tiles.
    /// 
    /// A file with textures like this is present for every theme.
    /// Example:
    /// 
    /// CircleClass|CircleClass_05|Mahjong/Textures/dot5
    /// CircleClass|CircleClass_06|Mahjong/Textures/dot6
    /// CircleClass|CircleClass_07|Mahjong/Textures/dot7
    /// CircleClass|CircleClass_08|Mahjong/Textures/dot8
    /// </summary>
    public TextAsset[] textureThemes;

    /// <summary>
    /// Variable storing the current texture theme
    /// </summary>
    private int currentTextureThemeOrdinal;

    /// <summary>
    /// Level definition file.
    /// Expects a file like this:
    /// 
    /// l  x   y
    /// 11111111111111
    /// 11111111111111
    /// 
    /// </summary>
    public TextAsset levelDescriptorTextFile;

    /// <summary>
    /// If this bool is set, the game is 'paused'.
    /// Paused means that no tiles can be selected or
    /// toggled. After the last men is matched is this
    /// set, because the level has been successfully
    /// finished.
    /// </summary>
    public bool paused = true;

    public float cameraMargin;

    public TimerController timerController;

    public AnimationClip hintAnimation;

    /// <summary>
    /// Calculates the total time since the last
    /// <c>Awake</c> call. <c>update()</c> increments
    /// the value, if the game is not currently paused.
    /// </summary>
    /// <value>The total time.</value>
    public float totalTime {
        get;
        private set;
    }

    //class for storing texture information
    class TileTexture {
        public Texture texture;
        public string textureClass = string.Empty;
        public string identifier = string.Empty;
        public bool isJoker = false;
    }

    /*
     * game control code
     */

    //selection control
    Tile selectedTile = null;

    /// <summary>
    /// Stack of removed tile pairs used by <c>undo</c>.
    /// </summary>
    Stack<KeyValuePair<Tile, Tile>> undoBuffer;

    //every time a new level is loaded, a new empty(!) array of size rows x columns is created
    void Awake() {
        //make the screen not turn off after some small amount of time (such
        // long game sessions)
        Screen.sleepTimeout=SleepTimeout.NeverSleep;
        
        //find the uiController
        GameObject temp=GameObject.Find( "UIController" );
        if( temp ) {
            uiController=temp.GetComponent<UIController>();
        }

        //no uiController or not activeLevelSelection can be the result of debug
        //development only; in these cases load the right level data according to
        //the debug data set in the editor
        if( uiController==null||uiController.activeLevel==null ) {
            // Release builds without an active level go back to the menu. Debug builds carry on
            // with the levelDescriptorTextFile assigned in the editor.
            if(!Debug.isDebugBuild) {
                Application.LoadLevel( "menu" );
                return;
            }
        } else {
            uiController.gameController=this;
            levelDescriptorTextFile=Resources.Load<TextAsset>(uiController.activeLevel.levelFileName);
        }

        //final test for level data present
        if( levelDescriptorTextFile==null || textureThemes.Length<=0 ) {
            Application.LoadLevel( "menu" );
            return;
        }

        //load and parse level data
        LevelData levelData = new LevelData( levelDescriptorTextFile );

        mapSize.x = levelData.columns;
        mapSize.y = levelData.rows;
        mapSize.z = levelData.layers;

        // Allocate empty tile map
        tileMap = new GameObject[levelData.columns, levelData.rows, levelData.layers];

        //load and parse texture file
        currentTextureThemeOrdinal=(PlayerPrefs.HasKey( "theme_number" ) ? PlayerPrefs.GetInt("theme_number") : 0)%textureThemes.Length;
        List<TileTexture> textureList=parseTextureList( textureThemes[currentTextureThemeOrdinal] );

        //extract "special" textures (like ground) - this is done now to
        // avoid passing it to the shuffling function
        for(int ti=0; ti<textureList.Count; ti++) {
            TileTexture node = textureList[ti];
            // Only the first ground entry is taken out of the list, so it never ends up on a tile.
            // The break is required because RemoveAt shifts the later indices.
            if(node.identifier==groundMagicId) {
                GameObject groundGo = GameObject.Find( groundMagicId );
                if( groundGo!=null && groundGo.renderer!=null && groundGo.renderer.material!=null ) {
                    groundGo.renderer.material.mainTexture=node.texture;
                }
                textureList.RemoveAt(ti);
                break;
            }
        }

        //pick a random index to start with
        int textureIndex = Random.Range(0, textureList.Count);

        //iterate over all layers and create gameobjects
        Vector3 size = tileType.GetComponent<MeshCollider>().sharedMesh.bounds.size; //DONT change this!!!

        //count all jokers (by identifier and by class) and
        // check that we have an even number in each class
        Dictionary<string, int> jokerIdentifierCounts=new Dictionary<string, int>();
        // jokerIdentifierCounts starts at zero for each joker identifier and counts how often it
        // is placed. jokerClassCounts holds the fixed number of joker textures per class and does
        // not change after this count.
        Dictionary<string, int> jokerClassCounts=new Dictionary<string, int>();
        foreach(TileTexture tto in textureList) {
            if(tto.isJoker) {
                jokerIdentifierCounts[tto.identifier]=0;
                jokerClassCounts[tto.textureClass]=0;
            }
        }
        foreach(TileTexture tto in textureList) {
            if(tto.isJoker) {
                jokerClassCounts[tto.textureClass]++;
            }
        }
        foreach(KeyValuePair<string, int> kvp in jokerClassCounts) {
            // An odd count is only logged; building the level continues.
            if(kvp.Value%2!=0) {
                string tempId = PlayerPrefs.HasKey( "theme_number" ) ? textureThemes[PlayerPrefs.GetInt("theme_number")].name : "???";
                Debug.LogError("Theme "+tempId+" has errors: texture class "+kvp.Key+" has only "+kvp.Value+" elements, should be even number!");
            }
        }

        //construct the tiles
        for(int z=0; z<levelData.layers; z++) {
            for(int y=0; y<levelData.rows; y++) {
                for(int x=0; x<levelData.columns; x++) {
                    
                    //calculate tile x, y, z position
                    Vector3 pos = new Vector3();
                    
                    // Cells are half a tile wide, so neighbouring tiles can overlap by half.
                    // Higher x moves toward negative world x. Example: 4 columns, x=0 gives
                    // +1.0*size.x and x=3 gives -0.5*size.x.
                    pos.x=(levelData.columns*0.5f - x)*0.5f*size.x + offsetForEachLayer.x*z;
                    pos.z=(-levelData.rows*0.5f + y)*0.5f*size.z + offsetForEachLayer.z*z;
                    // The 0.00001 step per tile already placed gives each tile a slightly
                    // different height, so no two tiles sit at exactly the same y.
                    pos.y = z * size.y + offsetForEachLayer.y*z + ( 0.00001f * tiles.Count );
                      
                    if (levelData.map[x,y,z]) {
                        GameObject tile = (GameObject)Instantiate(tileType, tileType.transform.position + pos, new Quaternion ());
                        Tile tileComponent = tile.GetComponent<Tile>();
                        
                        //temporarily disables the collider so it doesnt fly apart at the start
                        if(tileType.GetComponent<MeshCollider>()!=null) {
                            tile.GetComponent<MeshCollider>().enabled=false;
                        }

                        tileComponent.gameController=this; //set the controler to this

                        //set texture and identifiers
                        tileComponent.logicalPosition.x=x;
                        tileComponent.logicalPosition.y=y;
                        tileComponent.logicalPosition.z=z;
                        // The texture was picked during the previous placed tile (or is the random
                        // start index). The code below picks the texture for the next tile.
                        TileTexture textureTmp=textureList[textureIndex];
                        tileComponent.textureIdentifier=textureTmp.identifier;
                        tileComponent.renderer.material.mainTexture=textureTmp.texture;
                        tileComponent.textureClass=textureTmp.textureClass;
                        tileComponent.isJoker=textureTmp.isJoker;
                        
                        //find a random texture, that is not yet at max (with a fallback)
                        //keep all four of a single texture class together, joker together, etc.
                        if(tiles.Count%2==0) {
                            if(tileComponent.isJoker) {
                                jokerIdentifierCounts[tileComponent.textureIdentifier]++;
                                //get a different index as long as the class is not fully in play
                                //and keep jokers at the same time away from jokers with the same
                                //identifier
                                bool newClass = jokerClassCounts[tileComponent.textureClass]%2==0;
                                do {
                                    do {
                                        do {
                                            textureIndex = Random.Range(0, textureList.Count);
                                        } while(!textureList[textureIndex].isJoker || textureList[textureIndex].textureClass!=tileComponent.textureClass);
                                    } while(newClass?jokerIdentifierCounts[textureList[textureIndex].identifier]!=0:false);
                                } while(textureList[textureIndex].identifier==tileComponent.textureIdentifier);
                            }
                        } else {
                            // This stays true only when every joker identifier has been placed at
                            // least once. With no jokers it is always true.
                            bool allClassesActive = true;
                            foreach(KeyValuePair<string, int> kvp in jokerIdentifierCounts) {
                                if(kvp.Value==0) {
                                    allClassesActive=false;
                                    break;
                                }
                            }
                            if(tileComponent.isJoker) {
                                jokerIdentifierCounts[tileComponent.textureIdentifier]++;
                            }

                            // This fresh random pick for the next pair is only re-rolled if it
                            // lands on a joker identifier already in play.
                            textureIndex = Random.Range(0, textureList.Count);

                            //find the counterpart, prefer different classes
                            if(textureList[textureIndex].isJoker && jokerIdentifierCounts[textureList[textureIndex].identifier]!=0) {
                                bool newClass = jokerClassCounts[textureList[textureIndex].textureClass]%2==0;
                                bool invalidChoiceFound = false;
                                int retryLimit = 0;
                                do {
                                    textureIndex = Random.Range(0, textureList.Count);
                                    invalidChoiceFound=false;
                                    bool m1 = textureList[textureIndex].isJoker;
                                    bool m2 = m1 && jokerIdentifierCounts[textureList[textureIndex].identifier]!=0;
                                    
                                    //current active class already present & chosen class has been already used,
                                    //or not all new classes are active and chosen texture is not a new class,
                                    //or not all new classes are active and chosen texture is a joker
                                    
                                    if(m1) {
                                       // A joker candidate is rejected if all joker identifiers
                                       // are active, or if newClass is false, or if it is already
                                       // in play.
                                       if(allClassesActive || (newClass?m2:true)) {
                                            invalidChoiceFound = true;
                                        }
                                    }
                                    // While some joker identifier is still unused, non-joker
                                    // candidates are rejected, so unused jokers get placed first.
                                    if(!m1 && (!allClassesActive)) {
                                        invalidChoiceFound = true;
                                    }
                                    //a failsafe to avoid system lock
                                    if(++retryLimit>=100 && !m1) {
                                        invalidChoiceFound = false;
                                    }
                                }while(invalidChoiceFound);
                            }
                        }

                        //debug name (in editor view only)
                        tile.name = "Tile_l" + z + "_x" + x + "_y" + y + "_class_" + tileComponent.textureClass + "_name_"
                            + tileComponent.textureIdentifier + (tileComponent.isJoker ? "_JOKER" : string.Empty);
                        tiles.Add(tile);
                        tileMap[x, y, z] = tile;
                    } else {
                        // Empty cells must stay null, because checkFreeTiles skips null entries.
                        tileMap[x, y, z] = null;
                    }
                }
            }
        }

        //disable highlight before the first shuffle so it (most likely) wont select some good pair at the start
        Tile.highlightMode = false;

        //initially shuffle tiles
        if(!shuffleTiles()) {
            TR_Manager.reportEvent("Cannot shuffle level "+uiController.activeLevel.levelName+", aborting game!");
            Debug.Log("Cannot shuffle tiles to make it solvable, giving up...");
            Application.LoadLevel( "menu" );
            if(uiController) {
                uiController.Awake();
            }
        }

        //clear undo & hint
        hintTiles[0]=null;
        hintTiles[1]=null;
        clearUndo();

        //finally start the game
        paused=false;

        //calculate the correct ortho size of the camera so the level fills up the playing surface
        Vector4 borders = new Vector4();
        // borders starts at zero, so the box always contains the origin. x/y hold the minimum
        // world x/z and z/w the maximum, each widened by half a tile.
        foreach( GameObject tile in tiles ) {
            borders.x=Mathf.Min( borders.x, tile.transform.position.x-size.x*0.5f );
            borders.y=Mathf.Min( borders.y, tile.transform.position.z-size.z*0.5f );
            borders.z=Mathf.Max( borders.z, tile.transform.position.x+size.x*0.5f );
            borders.w=Mathf.Max( borders.w, tile.transform.position.z+size.z*0.5f );
        }

        //absolute max of width/height
        float maxDim=0;
        // Only the z extents feed the first ortho size. Example: z from -3.2 to 2.8 gives maxDim
        // 3.2, plus cameraMargin. Sideways overflow is handled further down against the timer
        // panel.
        maxDim=Mathf.Max( maxDim, Mathf.Abs( borders.y ) );
        maxDim=Mathf.Max( maxDim, Mathf.Abs( borders.w ) );

        Camera.main.orthographicSize=maxDim+cameraMargin;

        //handle bottom
        GameObject bottomPanel = GameObject.Find( "BottomPanel" );
        if(bottomPanel!=null) {
            // The panel is measured with a positive anchored y. If the board's far z edge reaches
            // past the panel corner, the camera grows by the overflow.
            RectTransform botPan = (RectTransform)bottomPanel.transform;
            Vector2 tempOrigPos = botPan.anchoredPosition;
            Vector2 tempNewPos = tempOrigPos;
            tempNewPos.y=Mathf.Abs(tempNewPos.y);
            botPan.anchoredPosition=tempNewPos;
            Vector3[] temp1 = new Vector3[4];
            botPan.GetWorldCorners(temp1);
            float temp2 = borders.w-Mathf.Min( Mathf.Abs(Camera.main.ScreenToWorldPoint(temp1[0]).z), Mathf.Abs(Camera.main.ScreenToWorldPoint(temp1[2]).z) );
            if(borders.w>Camera.main.ScreenToWorldPoint(temp1[2]).z) {
                Camera.main.orthographicSize+=temp2;
            }
            // Restores the original anchor, so the panel is only moved for the measurement.
            botPan.anchoredPosition=tempOrigPos;
        }

        //handle top left
        if(uiController!=null && uiController.canvIngameTimer!=null && uiController.canvIngameTimer.transform.childCount>0) {
            Transform topChild = uiController.canvIngameTimer.transform.GetChild( 0 );
            RectTransform topPan = (RectTransform)topChild;
            Vector3[] temp1 = new Vector3[4];
            topPan.GetWorldCorners(temp1);
            Vector3 temp2 = Camera.main.ScreenToWorldPoint(temp1[0]);
            // Each check converts corners with the camera as already enlarged. The right-side test
            // therefore sees the result of the left-side growth.
            if(Mathf.Abs(borders.x)>temp2.x) {
                Camera.main.orthographicSize+=Mathf.Abs(borders.x)-temp2.x;
            }
            //handle top right
            temp2 = Camera.main.ScreenToWorldPoint(temp1[2]);
            if(borders.z>temp2.x) {
                Camera.main.orthographicSize+=borders.z-temp2.x;
            }
        }

        //make ground render as large as the point above
        GameObject ground = GameObject.Find( groundMagicId );
        if(ground!=null) {
            Vector3 scaleOrig = ground.transform.localScale;
            float aspect = Camera.main.aspect;
            float groundScaleAspect = scaleOrig.x/scaleOrig.z;
            // The ground width follows the ortho size and the wider of screen and ground aspect; z
            // keeps the ground's own ratio. Example: ortho 10, aspect 1.5, square ground gives
            // x=3, z=3.
            scaleOrig.x=Camera.main.orthographicSize*0.2f*Mathf.Max(aspect, groundScaleAspect);  //DONT change this!!!
            scaleOrig.z=scaleOrig.x/groundScaleAspect;
            ground.transform.localScale=scaleOrig;
        }

        //find the timer controller
        if(uiController!=null && uiController.canvIngameTimer!=null) {
            timerController = uiController.canvIngameTimer.GetComponent<TimerController>();
            if(timerController!=null) {
                // The timer is set up only when the timer canvas has a TimerController. Without
                // it, tile bonuses and hint cheats are skipped and the score stays
                // NEVERPLAYEDSCORE.
                timerController.setupNewTimer( uiController.activeLevel );
                timerController.gameController=this;
            }
        }
        
        List<Tile> allActiveTiles = collectTiles( false, true );
        foreach(Tile tile in allActiveTiles) {
            tile.playAnim( "tileShuffleOut" );
        }
        SoundController.playTileShuffleOut();
        
        SoundController.playCurrentMusicIfStopped();

        // The game clock restarts at zero only after all setup has finished.
        totalTime=0f;
    }

    void Update() {
        // While unpaused, this runs every frame and does an all-pairs search over the free tiles.
        if(!paused) {
            totalTime+=Time.deltaTime;
            checkLevelFinished();
        }
    }
    
    /// <summary>
    /// Updates the free status of all tiles (only active tiles are checked).
    /// </summary>
    /// <returns><c>true</c>, if there are still any visible tiles present, <c>false</c> otherwise.</returns>
    public bool checkFreeTiles() {
        // Returns false when no tile is visible, including an empty map. Every non-null cell has
        // its free state refreshed, which isSolvable and collectTiles rely on.
        bool leftToDo = false;
        for( int k = 0; k < mapSize[2]; k++ ) {
            for( int j = 0; j < mapSize[1]; j++ ) {
                for( int i = 0; i < mapSize[0]; i++ ) {
                    GameObject tile = tileMap[i, j, k];
                    if( tile!=null ) {
                        Tile tt = tile.GetComponent<Tile>();
                        tt.updateIsFree();
                        leftToDo|=tt.isVisible;
                    }
                }
            }
        }
        return leftToDo;
    }
	
    /// <summary>
    /// Detects relations between different tiles to see if they can be matched.
    /// 
    /// In fact, it uses the most needed function.
    /// </summary>
    private bool isSolvable()
    {
        // This reads the cached isFree, so checkFreeTiles must run first. With fewer than two free
        // visible tiles it returns false.
        List<Tile> allTiles = collectTiles( true, true );
        for(int ii=0; ii<allTiles.Count-1; ii++) {
            Tile first = allTiles[ii];
            for(int jj=ii+1; jj<allTiles.Count; jj++) {
                Tile second = allTiles[jj];
                if(first.isPairOf(second)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Callback which is called when a tile is clicked.
    /// </summary>
    /// <param name="tile">Tile.</param>
    public void tileClickedCallback(Tile tile) {
        //normal functionality
        if(paused) {
            return;
        }
        
        if(!tile.isVisible) {
            //prevent clicking hidden tiles (this shouldn't happen)
            return;
        }
        
        //prevent selecting locked tiles
        if(!tile.isFree) {
            
            //select and play shake animation on the illegal clicked tile and on the blocking ones
            List<GameObject> temp1 = tile.collectNeighbors( false );   //get all tiles in the z-layer below
            // A locked click shakes the tiles returned by collectNeighbors together with the
            // clicked tile. It then returns early without refreshing free state or checking for
            // the end of the level.
            temp1.Add( tile.gameObject );   //and add the clicked tile itself
            foreach(GameObject tempGo in temp1) {
                Tile temp2 = tempGo.GetComponent<Tile>();
                if(temp2!=null) {
                    temp2.playAnim( "tileShake" );
                }
            }
            
            SoundController.playLockedTile();
            SoundController.vibrate();
            return;
            
        } else { //handle free tile clicked
            //first check if the current tile is the same as the already selected, then just unselect it
            if(selectedTile==tile) {
                selectedTile.select( false );
                selectedTile=null;
            } else
				//if no other tile is selected yet, then select the current one
				if(selectedTile==null) {
                selectedTile=tile;
                selectedTile.select( true );
            } else
				//if there is a tile selected but not by the current one,
				// check for equality, hide both tiles, update the hidden
				// count, check/update (free) tiles, and (on error) unhide both tiles
				
				if(selectedTile.isPairOf( tile )) {
                // Key holds the tile clicked now and Value the tile selected earlier; undo
                // restores both.
                tile.hide();
                selectedTile.hide();
                SoundController.playTileRemoved();

                //add to the undo-buffer
                undoBuffer.Push( new KeyValuePair<Tile, Tile>( tile, selectedTile ) );
                selectedTile=null;

                //add some bonus
                if(timerController!=null) {
                    timerController.addSuccessTime();
                }
            }
				//and if there is incompatible combination, then just switch the current tile to the new one
				else {
                selectedTile.select( false );

                selectedTile=tile;
                selectedTile.select( true );
            }
        }

        //check for free tiles and level finished
        checkFreeTiles();
        checkLevelFinished();
    }
    
    /// <summary>
    /// Checks if the level is finished and on positive answer
    /// starts the 'level finished screen' or returns to the
    /// main menu.
    /// </summary>
    public void checkLevelFinished() {

        //first check, if there are any moves left to do
        if(!isSolvable() && !paused) {
            if(uiController==null) {
                Debug.Log("Error: No more moves, but could not find uiController!");
                return;
            }
            
            //only show success screen on winning
            int actives = collectTiles( true, true ).Count;
            int total = collectTiles( false, true ).Count;
            // Free visible tiles with no pair between them mean "no more moves": the game pauses
            // and shows that panel instead of the success screen.
            if(total!=0 && actives>0 && uiController.canvIngameNoMoreMoves!=null) {
                paused=true;
                uiController.canvIngameNoMoreMoves.SetActive( true );
                uiController.showGuiPanels(-1);
                return;
            }

            // Finishing is abandoned while any tile object is active but not visible.
            foreach( GameObject tile in tiles ) {
                Tile tt = tile.GetComponent<Tile>();
                if( tile.activeSelf && !tt.isVisible ) {
                    return;
                }
            }
            paused = true;

            //finished currently played level ...
            MahjongLevel finishedLevel = LevelsContainer.getLevel(uiController.activeLevel.difficulty, uiController.activeLevel.levelOrdinal);
            //... and load the next level according to level set rules (on the main menu for locked only)
            MahjongLevel nextLevel = LevelsContainer.getLevel(uiController.activeLevel.difficulty, uiController.activeLevel.levelOrdinal+1);
            if(nextLevel==null) {
                // After the last level of a difficulty, the next level is the first of the next
                // difficulty. It is null when there is none.
                nextLevel=LevelsContainer.getLevel(uiController.activeLevel.difficulty+1, 1);
            }

            //calculate rating
            int pts = 0;
            int score = MahjongLevel.NEVERPLAYEDSCORE;
            if(timerController) {
                score=timerController.getCurrentTimerValue();
            }
            // The stored score is only raised, never lowered, and is saved only when it improves.
            if(score>finishedLevel.score) {
                finishedLevel.score=score;
                finishedLevel.saveLevelData();
            }
            pts=finishedLevel.getScoreRating( score );
				
			if( uiController.canvLevelFinished != null ) {
                GameObject temp1 = uiController.canvLevelFinished;
				
				LevelFinishedController levelFinished = temp1.GetComponent<LevelFinishedController>();
				
				//only start the coroutine after everything else is set up
				//and add the level completition animation on top of all animations
				if(levelFinished){
                    levelFinished.Initialize();
					StartCoroutine (levelFinished.setupScreen (nextLevel!=null && finishedLevel.getScoreRating()>0, pts));
				}
				temp1.SetActive(true);
                            
                TR_Manager.reportEvent("Level D"+finishedLevel.difficulty+"_L"+finishedLevel.levelOrdinal+" Finished with Score:"+score);
                TR_Manager.reportEvent("Level D"+finishedLevel.difficulty+"_L"+finishedLevel.levelOrdinal+" Finished in Time:"+(int)totalTime);
                SoundController.stopMusicNow();
			} else {
                //something is wrong, cancel level and stay on this level or load menu
                Application.LoadLevel( "menu" );
                if( uiController ) {
                    uiController.Awake();
                }
			}
        }
    }

    /// <summary>
    /// Adds the needed tiles to the undo stack (already done in <c>tileClickedCallback</c>, so there is nothing to do for it)
    /// and realizes an undo operation (or just returns if there is nothing to undo).
    /// </summary>
    public void undo() {
        // An empty undo stack leaves the board unchanged.
        if(undoBuffer.Count==0) {
            return;
        }

        //restore last hidden tile pair
        KeyValuePair<Tile, Tile> lastTiles=undoBuffer.Pop();

        // Both tiles are deselected before they reappear, and free state is recomputed because
        // restored tiles can block others again.
        selectedTile=null;
        lastTiles.Key.select( false );
        lastTiles.Value.select( false );

        lastTiles.Key.unHide();
        lastTiles.Value.unHide();

        checkFreeTiles();
    }

    /// <summary>
    /// Reinitializes the undo stack by creating a new one or removing its contents.
    /// </summary>
    void clearUndo() {
        // undoBuffer stays null until this first call. Awake calls it before unpausing, so a click
        // can never push onto a null stack.
        if(undoBuffer==null) {
            undoBuffer=new Stack<KeyValuePair<Tile, Tile>>();
        }
        undoBuffer.Clear();
    }

    /// <summary>
    /// Collects all tiles which match the requested states.
    /// </summary>
    /// <returns>The tiles.</returns>
    /// <param name="mustBeFree">true - must be free; false - don't care</param>
    /// <param name="mustBeActive">true - must be visible; false - don't care</param>
    List<Tile> collectTiles(bool mustBeFree, bool mustBeActive) {
        // Passing false for both filters returns every tile, hidden ones included.
        List<Tile> ret = new List<Tile>();
        foreach(GameObject tile in tiles) {
            Tile temp1=tile.GetComponent<Tile>();
            if(!mustBeFree || temp1.isFree) {
                if(!mustBeActive || temp1.isVisible) {
                    ret.Add(temp1);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Goes through all tiles which are active and swaps them randomly
    /// (to make the game interesting and different for each game).
    /// 
    /// It is simplemindedly ensured, that the game stays solvable.
    /// </summary>
    public bool shuffleTiles() {
        //unlock the icons
        if(selectedTile!=null) {
            selectedTile.select( false );
        }
        selectedTile=null;

        //also clear the hint so it is not present after a shuffle
        hintTiles[0]=null;
        hintTiles[1]=null;

        //also clear the undo stack, just to be sure
        clearUndo();
        
        // Highlighting is turned off and tiles are recoloured before shuffling. The saved mode is
        // restored afterwards, even when every attempt fails.
        var savedHighlightMode = Tile.highlightMode;
		if(Tile.highlightMode){
			//turn off highlighting before shuffling
			Tile.highlightMode=false;
			
			//and recolor all affeced tiles by default
			foreach(Tile temp2 in collectTiles( false, true )) {
				temp2.updateColor();
			}
		}
        
        //shuffle until solvable, but at most 100 times
        bool result = false;
        // Each attempt reshuffles the previous result. Free state must be refreshed before
        // isSolvable can judge the new layout.
        int limit = 100;
        do {
            shuffleTilesInner();
            --limit;
            checkFreeTiles();
            result = isSolvable();
        } while(!result && limit>0);
        
        //restore highlight mode
        Tile.highlightMode=savedHighlightMode;

        return result;
    }
    
    /// <summary>
    /// Goes through all tiles which are active and swaps them randomly.
    /// 
    /// It is simplemindedly ensured, that the game stays solvable.
    /// </summary>
    void shuffleTilesInner() {
        List<Tile> allTiles = collectTiles( false, true );

        //shuffle all tiles
        for(int iii=0; iii<allTiles.Count; iii++) {
            //generate two different number in array range
            int rnd1 = iii;
            // Each tile is swapped with a random different tile, so a tile can move several times
            // in one pass.
            int rnd2 = iii;
            do {
                rnd2 = Random.Range(0, allTiles.Count);
            } while(rnd1==rnd2);
            
            //get the tiles with different indexes (use alreadz wrapped classes)
            Tile tile1 = allTiles[rnd1];
            Tile tile2 = allTiles[rnd2];
            
            //extract logical positions
            int t1x=(int)tile1.logicalPosition[0];
            int t1y=(int)tile1.logicalPosition[1];
            int t1z=(int)tile1.logicalPosition[2];
            int t2x=(int)tile2.logicalPosition[0];
            int t2y=(int)tile2.logicalPosition[1];
            int t2z=(int)tile2.logicalPosition[2];
            
            //swap tiles in the internal map
            GameObject goTemp = tileMap[t1x, t1y, t1z];
            tileMap[t1x, t1y, t1z]=tileMap[t2x, t2y, t2z];
            tileMap[t2x, t2y, t2z]=goTemp;
            
            //swap logical positions
            Vector3 tempVec = tile1.logicalPosition;
            tile1.logicalPosition=tile2.logicalPosition;
            tile2.logicalPosition=tempVec;
            
            //swap new transform positions (to be used after the initial animation empties)
            tempVec=tile1.shuffleNewTransformPosition;
            tile1.shuffleNewTransformPosition=tile2.shuffleNewTransformPosition;
            tile2.shuffleNewTransformPosition=tempVec;
            
            //play initial animation
            tile1.playAnim( "tileShuffleIn" );
        }

        SoundController.playTileShuffleIn();
    }
    
    /// <summary>
    /// Parses a texture list. The expected file format is:
    /// 
    /// // this is a comment
    /// # this is an empty line
    /// DotClass*|DotClassJoker_01|Mahjong/Textures/brick20
    /// DotClass|DotClass_05|Mahjong/Textures/dot5
    /// DotClass|DotClass_06|Mahjong/Textures/dot6
    /// DotClass|DotClass_07|Mahjong/Textures/dot7
    /// DotClass|DotClass_08|Mahjong/Textures/dot8
    /// slot0|
    /// 
    /// </summary>
    /// <returns>The texture list.</returns>
    /// <param name="textAsset">A character/text array containing the theme.</param>
    List<TileTexture> parseTextureList(TextAsset textAsset) {
        List<TileTexture> texes = new List<TileTexture>();
        // Lines are split on '\n'; Trim then drops any trailing '\r'. Anything after "//" is
        // discarded.
        string[] lines = textAsset.text.Split('\n');
        for(int ii=0; ii<lines.Length; ii++) {
            string line = lines[ii];
            int commentIndex = line.IndexOf("//");
            if(commentIndex>=0) {
                line=line.Substring( 0, commentIndex );
            }
            line=line.Trim();
            if(line.Length==0) {
                continue;
            }
            string[] lineParts = line.Split('|');
            // Lines with fewer than three '|' fields, such as "slot0|", are skipped silently.
            if(lineParts.Length<3) {
                continue;
            }
            TileTexture tex = new TileTexture();
            tex.texture=Resources.Load<Texture>(lineParts[2].Trim());
            // A path that Resources.Load cannot find is logged, and that line is skipped.
            if(tex.texture==null) {
                Debug.Log("Texture not found in line '"+line+"'!");
                continue;
            }
            lineParts[0]=lineParts[0].Trim();
            // A trailing '*' on the class marks a joker; the '*' is not part of the stored class
            // name.
            if(lineParts[0].EndsWith( "*" )) {
                tex.isJoker=true;
                lineParts[0]=lineParts[0].Remove( lineParts[0].Length-1 );
            }
            tex.textureClass=lineParts[0];
            tex.identifier=lineParts[1].Trim();
            texes.Add(tex);
        }
        return texes;
    }
    
    /// <summary>
    /// Tries to find the next texture theme (loaded in Awake()) if there is any, otherwise it takes the first one.
    /// </summary>
    public void applyNextTheme() {
        // Wraps back to theme 0 after the last one. The ordinal is saved, so the next Awake loads
        // this theme.
        currentTextureThemeOrdinal=(++currentTextureThemeOrdinal)%textureThemes.Length;
        PlayerPrefs.SetInt("theme_number", currentTextureThemeOrdinal);
        applyTheme(textureThemes[currentTextureThemeOrdinal]);
        
        TR_Manager.reportEvent("Changed Theme to:"+currentTextureThemeOrdinal);
    }
    
    /// <summary>
    /// Tries to find the class TileTexture with given parameters and sets the corresponding texture on it.
    /// </summary>
    void applyTheme(TextAsset themeFile) {
        List<TileTexture> texes=parseTextureList(themeFile);

        //filter only tiles
        Dictionary<string, TileTexture> texMap = new Dictionary<string, TileTexture>();
        foreach(TileTexture tt in texes) {
            if(tt.identifier==groundMagicId) {
                //set the found texture on the ground
                GameObject ground = GameObject.Find( groundMagicId );
                if(ground!=null && ground.renderer!=null && ground.renderer.material!=null) {
                    ground.renderer.material.mainTexture=tt.texture;
                }
                continue;
            }
            texMap[tt.identifier]=tt;
        }
        
        //and apply only textures on tiles
        foreach(GameObject tile in tiles) {
            Tile t = tile.GetComponent<Tile>();
            if(t==null) {
                continue;
            }
            // Every tile's identifier must exist in the new theme, otherwise this Dictionary
            // lookup throws KeyNotFoundException.
            tile.renderer.material.mainTexture=texMap[t.textureIdentifier].texture;
        }
    }
    
    /// <summary>
    /// Storage for the hint pair.
    /// </summary>
    Tile[] hintTiles = new Tile[2];
    
    /// <summary>
    /// Iterates over ALL free tiles and tries to find out one collision with any other available tile.
    /// This is quite expensive, but it shouldn't be called too often (only at level load, after every shuffle and upon hint request).
    /// </summary>
    void prepareHint() {
        checkFreeTiles();
        
        //reset storage
        hintTiles[0]=null;
        hintTiles[1]=null;

        List<Tile> allFreeTiles = collectTiles( true, true );
        
        List<int> available = new List<int>();
        available.Capacity=allFreeTiles.Count;
        for(int ii=0; ii<allFreeTiles.Count; ii++) {
            available.Add( ii );
        }
        // Randomises the search order, so repeated hints need not point at the same pair. With a
        // single free tile the self-swap is allowed so the loop cannot hang.
        for(int ii=0; ii<allFreeTiles.Count; ii++) {
            int temp = available[ii];
            int jj = ii;
            do {
                jj=Random.Range( 0, allFreeTiles.Count );
            } while(ii==jj && allFreeTiles.Count>1);
            available[ii]=available[jj];
            available[jj]=temp;
        }

        for(int ii=0; ii<allFreeTiles.Count; ii++) {
            Tile first = allFreeTiles[available[ii]];
            // The inner loop starts at 0, so every ordered pair is tried. The first match found is
            // used.
            for(int jj=0; jj<allFreeTiles.Count; jj++) {
                if(ii==jj) {
                    continue;
                }
                Tile second=allFreeTiles[available[jj]];
                if(first.isPairOf( second )) {
                    hintTiles[0]=first;
                    hintTiles[1]=second;
                    return;
                }
            }
        }
    }
    
    /// <summary>
    /// A simple wrapper around <c>showHintInternal</c> coroutine. The tiles tested for pairing
    /// are all free and active tiles.
    /// </summary>
    public void showHint() {
        StartCoroutine(showHintInternal());
    }

    /// <summary>
    /// A coroutine that realizes a hint functionality by performing the following actions:
    /// 
    ///		//first search the map for any pairs so if the initial search algorithm fails, we can
    ///		// give another chance without wasting the button click
    ///		//clear any selected tiles (animationwise)
    ///		//every tile which is not the given pair, should be darkened
    ///		//the pair itself should be highlighted (by glowing or the 'selected' function plus two select animations
    ///		//and show animation should restore the default icon before getting out
    ///
    /// </summary>
    /// <returns>The hint internal.</returns>
    IEnumerator showHintInternal() {
        prepareHint();
        // If no pair is found, nothing is charged and no tile is darkened.
        if(hintTiles[0]==null || hintTiles[1]==null) {
            //nothing found no need to say anything to the user, the button should not be clickable
            Debug.Log("showHint: Something is very wrong, no pairs found!");
            yield break;
        }
        
        if(timerController!=null) {
            // The hint cheat is charged only after a pair has been found.
            timerController.cheatUsed( "hint" );
        }
        
        if(selectedTile!=null) {
            selectedTile.select( false );
            selectedTile=null;
        }
        
        Tile t1 = hintTiles[0];
        Tile t2 = hintTiles[1];
        
        // Every visible tile except the hinted pair is drawn in the locked colour.
        foreach(Tile darkTile in collectTiles( false, true )) {
            if(darkTile!=t1 && darkTile!=t2) {
                darkTile.updateColor(darkTile.lockedColor);
            }
        }
        
        GameObject temp = GameObject.Find("hintShower1");
        if(temp) {
            temp.transform.position=t1.transform.position;

            Animator animator = temp.GetComponentInChildren<Animator>();
            if(animator) {
                animator.SetTrigger("getOut");
            }
        }
        
        temp = GameObject.Find("hintShower2");
        if(temp) {
            temp.transform.position=t2.transform.position;

            Animator animator = temp.GetComponentInChildren<Animator>();
            if(animator) {
                animator.SetTrigger("getOut");
                // Waits for the length of hintAnimation, or 0.5 s without it. There is no wait
                // when hintShower2 or its Animator is absent.
                float waitTime = 0.5f;
                if(hintAnimation) {
                    waitTime=hintAnimation.length;
                }
                yield return new WaitForSeconds(waitTime);
            }
        }
        
        // This runs after the wait, so free state is recomputed once the hint has been shown.
        checkFreeTiles();
    }
    
    /// <summary>
    /// Creates an event with hint or restart cause on the <c>TR_Manager</c> since we can parse current level from the uiController.
    /// </summary>
    /// <param name="cause">The break cause ("not finished" or "restarted")</param>
    public void reportLevelCancellation(string cause) {
        // Without an active level there is nothing to report, and the call does nothing.
        if(uiController==null) {
            return;
        }
        MahjongLevel level = uiController.activeLevel;
        if(level==null) {
            return;
        }
        TR_Manager.reportEvent("Level D"+level.difficulty+"_L"+level.levelOrdinal+" "+cause+" in Time:"+(int)totalTime);
    }

    /// <summary>
    /// Performs the needed cleanup before the next level is loaded.
    /// 
    /// Removes all tiles from the <c>tiles</c> list and removes the ground, so the levels with smaller number of tiles/areas (than the previous one) can overlap it correctly.
    /// </summary>
    public void terminate() {
        foreach(GameObject go in tiles) {
            Destroy( go );
        }
        // Clearing the list makes collectTiles return nothing until a new level fills it.
        tiles.Clear();
        GameObject ground = GameObject.Find( groundMagicId );
        if(ground!=null) {
            Destroy( ground );
        }
    }
}
