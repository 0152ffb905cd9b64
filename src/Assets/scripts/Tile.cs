/*
 * Holds one mahjong tile's state and look. Using the GameController's tileMap and its own logical
 * grid position, it works out whether other visible tiles block it, colours its materials from the
 * selected, locked and alpha state, and moves its position through a shuffle transition each
 * LateUpdate. Hiding takes two steps: the tile is first marked invisible and the fallDown
 * animation starts, then an animation event deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// hlavní třída, která popisuje instanci kostky
public class Tile : MonoBehaviour {

    // class static variables
    public static bool highlightMode = false;

    // class serialized variables
    public Color selectedColor;
    /// <summary>
    /// Used only while highlightMode is on and the tile is not free.
    /// </summary>
    public Color lockedColor;

    // class non-serialized variables
    public GameController gameController;
    public bool isFree = false;
    public bool isSelected = false;
    /// <summary>
    /// Once this is false, the tile stops counting as a blocker in getNeighbor, even before its
    /// fall animation ends.
    /// </summary>
    public bool isVisible = true;
    public bool isJoker = false; // kostka, která tvoří pár s libovolnou kostkou stejné třídy
    public bool isFalling = false; // jestli kostka právě padá, takže se pozice přičítá k pozici z animace

    /// <summary>
    /// The integer parts index gameController.tileMap as x, y, z.
    /// </summary>
    public Vector3 logicalPosition = new Vector3(0,0,0); // 3D pozice v poli kostek

    public string textureIdentifier = String.Empty;
    public string textureClass = String.Empty;

    /// <summary>
    /// An x of -999 means unset, and Awake then fills in the current transform position.
    /// </summary>
    public Vector3 shuffleNewTransformPosition = new Vector3(-999f, 0, 0);
    public Vector3 shuffleOldTransformPosition = new Vector3(-999f, 0, 0);
    /// <summary>
    /// Negative values move the tile from the old position toward the origin on x and z, and
    /// positive ones move it from the origin to the new position, so a sweep from -1 to 1 passes
    /// through the origin.
    /// </summary>
    public float shuffleTransitionState = -1; // -1 ... 0 ... 1
    public float alpha = 1f;

    // private non-serialized variables
    private static int mainColorId = -95;

    void Awake() {
        if (shuffleOldTransformPosition.x == -999f) {
            shuffleOldTransformPosition = transform.position;
            shuffleTransitionState = 0;
        }
        if (shuffleNewTransformPosition.x == -999f) {
            shuffleNewTransformPosition = transform.position;
        }
        mainColorId = Shader.PropertyToID("_Color");
    }

    void LateUpdate() { // běží až po animátoru, takže se upraví to, co animátor zapsal do transformu kostky
        // Example: with old x 4 and state -0.5, x becomes Lerp(4, 0, 0.5) = 2, and with new x 4
        // and state 0.5, x is 2 again; y jumps straight to the old or new value.
        shuffleTransitionState = Mathf.Clamp(shuffleTransitionState, -1, 1);
        Vector3 position = new Vector3();
        if (shuffleTransitionState < 0f) {
            position.x = Mathf.Lerp(shuffleOldTransformPosition.x, 0f, shuffleTransitionState + 1f);
            position.y = shuffleOldTransformPosition.y;
            position.z = Mathf.Lerp(shuffleOldTransformPosition.z, 0f, shuffleTransitionState + 1f);
        } else {
            position.x = Mathf.Lerp(0f, shuffleNewTransformPosition.x, shuffleTransitionState);
            position.y = shuffleNewTransformPosition.y;
            position.z = Mathf.Lerp(0f, shuffleNewTransformPosition.z, shuffleTransitionState);
            // Once the state is in the second half, the new position becomes the old one, so the
            // next shuffle starts from where this one ends.
            shuffleOldTransformPosition = shuffleNewTransformPosition;
        }
        if (!isFalling) {
            transform.position = position;
        } else {
            // While the tile is falling, the computed position is added on top of what the
            // animator wrote this frame.
            transform.position += position;
        }
        if (alpha != 1f) {
            updateColor();
        }
    }

    /// <summary>
    /// Without a gameController the free state is not recomputed, and the colour is refreshed from
    /// the stored value.
    /// </summary>
    public bool updateIsFree() { // zjistí, zda je kostka volná
        if (gameController != null) {
            collectNeighbors(true);
        }
        updateColor();
        return isFree;
    }

    public List<GameObject> collectNeighbors(bool updateFreeState) { // spočítá sousedy, kteří kostku blokují - nad ní, nebo zároveň zleva i zprava
        List<GameObject> retLeft = new List<GameObject>();
        List<GameObject> retRight = new List<GameObject>();
        List<GameObject> ret = new List<GameObject>();
        GameObject ngo = null;
        // Scans the tile's own layer and every layer above it, checking rows y-1 to y+1 in each:
        // cells at x-1 to x+1 count as direct blockers, and cells at x-2 and x+2 count as side
        // neighbours.
        for (int k = 0; k < (int)gameController.mapSize.z - (int)logicalPosition.z; k++) {
            for (int j = -1; j <= 1; j++) {
                ngo = getNeighbor(-2, j, k, true); if (ngo != null) { retLeft.Add(ngo); }
                ngo = getNeighbor(2, j, k, true); if (ngo != null) { retRight.Add(ngo); }
                for (int i = -1; i <= 1; i++) {
                    ngo = getNeighbor(i, j, k, true); if (ngo != null) { ret.Add(ngo); }
                }
            }
        }
        // Side neighbours block only when both sides are occupied: a tile touched only at x-2
        // stays free, while one touched at both x-2 and x+2 is locked.
        if (retLeft.Count != 0 && retRight.Count != 0) { ret.AddRange(retLeft); ret.AddRange(retRight); }
        if (updateFreeState) { isFree = ret.Count == 0; }
        return ret;
    }

    private GameObject getNeighbor(int deltaX, int deltaY, int deltaZ, bool mustBeActive) {
        GameObject ret = null;

        if (deltaX == 0 && deltaY == 0 && deltaZ == 0) { return ret; } // nejsem to já

        int[] idx = { (int)logicalPosition.x + deltaX, (int)logicalPosition.y + deltaY, (int)logicalPosition.z + deltaZ };

        // Cells outside the map and hidden tiles count as empty, but a non-null object without a
        // Tile component is still returned.
        if (idx[0] < 0 || idx[1] < 0 || idx[2] < 0) { return ret; } // mimo rozsah
        if (idx[0] >= gameController.mapSize.x || idx[1] >= gameController.mapSize.y || idx[2] >= gameController.mapSize.z) { return ret; } // mimo rozsah

        ret = gameController.tileMap[idx[0], idx[1], idx[2]]; // buď gameObject, nebo null
        if (mustBeActive && ret != null) { // pokud je tu něco, ale je neaktivní, pak to neni soused
            Tile helperScript = ret.GetComponent<Tile>();
            if (helperScript != null) {
                if (!helperScript.isVisible) {
                    ret = null;
                }
            }
        }
        return ret;
    }

    private bool neigborExists(int deltaX, int deltaY, int deltaZ) {
        return getNeighbor(deltaX, deltaY, deltaZ, true) != null;
    }

    void OnMouseDown() {
        if (!UIController.isPointerOverGameObject()) { gameController.tileClickedCallback(this); } // kliknutí mimo UI se předá kontroleru
    }

    public void select(bool newState) {
        isSelected = newState;
        updateColor();
    }

    public void updateColor(Color? forceColor = null) {
        if (this.renderer.material == null) { return; }
        Color color = Color.white; // výchozí barva

        // Later checks win: forceColor overrides selection, which overrides the locked colour.
        // Alpha is applied last and the colour is pushed to every child renderer too.
        if (highlightMode && !isFree) { color = lockedColor; } // zamčená
        if (isSelected) { color = selectedColor; } // vybraná
        if (forceColor != null) { color = (Color)forceColor; } // externě 
        color.a = alpha;

        this.renderer.material.SetColor(mainColorId, color);
        foreach (Transform child in transform) {
            if (child.gameObject != null) {
                if (child.gameObject.renderer.material != null) {
                    child.gameObject.renderer.material.SetColor(mainColorId, color);
                }
            }
        }
    }

    /// <summary>
    /// An equal textureIdentifier always makes a pair, and if either tile is a joker, a matching
    /// textureClass is enough as well.
    /// </summary>
    public bool isPairOf(Tile other) { // zda kostky tvoří pár
        bool ret = false;
        ret |= textureIdentifier == other.textureIdentifier;
        if (isJoker || other.isJoker) {
            ret |= textureClass == other.textureClass;
        }
        return ret;
    }

    public void playAnim(string animName, bool randomSpeed = false) {
        Animator animator = gameObject.GetComponent<Animator>();
        if(animator){
            animator.Play(animName);
            animator.speed = randomSpeed ? UnityEngine.Random.Range(0.8f, 1.2f) : 1f;
        }
    }

    public void unHide() { // ukáže to co bylo schováno
        gameObject.SetActive(true);
        isVisible = true;

        Animator animator = GetComponent<Animator>();
        if (animator) {
            animator.SetTrigger("undo");
        }
        transform.position = shuffleNewTransformPosition;
    }

    public void hide() { // schová to co je viditelné
        // Deselecting first resets the colour before the fall animation starts.
        select(false);

        Animator animator = GetComponent<Animator>();
        if (animator) {
            animator.SetTrigger("fallDown");
        }

        isVisible = false;
    }
    public void animCallbackHideNow() { // animační trigger
        gameObject.SetActive(false);
        transform.position = shuffleNewTransformPosition;
    }

    public void animCallbackShuffleFinished() { // animační trigger
        updateColor();
    }
}
